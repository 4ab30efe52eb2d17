/*
 * Bundles the button, icon, default result and options of a WPF message box; the shorter
 * constructors chain to the four-argument one.
 */
using System.Windows;

namespace DsMonitor.View
{
    public class MessageBoxInfo
    {
        public MessageBoxButton Button { get; set; }

        public MessageBoxImage Icon { get; set; }

        public MessageBoxResult DefaultResult { get; set; }

        public MessageBoxOptions Options { get; set; }

        /// <summary>
        /// Defaults to an OK button with no icon, default result or options; the other shorter
        /// constructors fill omitted values the same way.
        /// </summary>
        public MessageBoxInfo()
            : this(MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None)
        {
        }

        public MessageBoxInfo(MessageBoxButton button)
            : this(button, MessageBoxImage.None, MessageBoxResult.None, MessageBoxOptions.None)
        {
        }

        public MessageBoxInfo(MessageBoxButton button, MessageBoxImage icon)
            : this(button, icon, MessageBoxResult.None, MessageBoxOptions.None)
        {
        }

        public MessageBoxInfo(MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
            : this(button, icon, defaultResult, MessageBoxOptions.None)
        {
        }

        public MessageBoxInfo(MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxOptions options)
        {
            this.Button = button;
            this.Icon = icon;
            this.DefaultResult = defaultResult;
            this.Options = options;
        }
    }
}
