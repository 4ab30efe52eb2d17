using System.Windows;
using System.Windows.Controls;
using DsMonitor.Model;

namespace DsMonitor.View
{
    /// <summary>
    /// A small modal window that asks the user to wait while the firmware is updated; it has no
    /// close box and no taskbar button, and the code that shows it closes it.
    /// </summary>
    public class WaitPopupDialog : Window
    {
        /// <summary>
        /// WaitPopupDialogのコンストラクターです。
        /// </summary>
        public WaitPopupDialog()
        {
            this.Title = I18nRepository.Get("WaitPopupDialog", "Title", "DS monitor");
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.NoResize;
            this.ShowInTaskbar = false;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.BorderBrush = SystemColors.ActiveBorderBrush;
            this.BorderThickness = new Thickness(1);
            this.Content = new TextBlock
            {
                Margin = new Thickness(32, 24, 32, 24),
                Text = I18nRepository.Get("WaitPopupDialog", "Message", "Updating the firmware. Please wait and do not turn off the printer.")
            };
        }
    }
}
