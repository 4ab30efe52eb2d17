/*
 * Code-behind for the window that lists printers with errors. On load, it fills the title, header,
 * column headers and close button from I18nRepository with English fallbacks. It also shows a copy
 * of the system warning icon and loads the window icon from an embedded resource. The constructor
 * makes this window the MessageBoxView default owner, and Window_Closed clears it again.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DsMonitor.Model;
using System;
using System.IO;
using Microsoft.Win32;

namespace DsMonitor.View
{
    /// <summary>
    /// PrinterErrorNotificationWindow.xaml の相互作用ロジック
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class PrinterErrorNotificationWindow : Window
    {
        private System.Drawing.Icon icon;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrinterErrorNotificationWindow" /> class.
        /// </summary>
        public PrinterErrorNotificationWindow()
        {
            InitializeComponent();
            // This is set at construction, before the window is shown. Message boxes raised from
            // then on belong to this window.
            MessageBoxView.DefaultOwner = this;
        }

        /// <summary>
        /// Windowのイベントハンドラーです。
        /// Windowが生成された直後に通知されます。
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Title = I18nRepository.Get("PrinterErrorNotificationWindow", "Title", "DS monitor");
            // The column headers are set by index 0, 1 and 2, so the GridView column order in the
            // markup must stay Printer, Status, Details.
            this.HearderMessage.Content = I18nRepository.Get("PrinterErrorNotificationWindow", "HearderMessage", "Error detected at the printers below.");
            ((GridView)this.PrinterListView.View).Columns[0].Header = I18nRepository.Get("PrinterErrorNotificationWindow", "Printer", "Printer");
            ((GridView)this.PrinterListView.View).Columns[1].Header = I18nRepository.Get("PrinterErrorNotificationWindow", "Status", "Status");
            ((GridView)this.PrinterListView.View).Columns[2].Header = I18nRepository.Get("PrinterErrorNotificationWindow", "StatusDescription", "Details");

            // SystemIcons.Warning is shared by the process, so this window takes its own copy.
            this.icon = (System.Drawing.Icon)System.Drawing.SystemIcons.Warning.Clone();
            // The cloned icon is kept in the icon field until Window_Closed, which disposes it
            // after the header image has used its handle.
            this.HearderImage.Source = Imaging.CreateBitmapSourceFromHIcon(this.icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            this.CloseButton.Content = I18nRepository.Get("PrinterErrorNotificationWindow", "Close", "Close(_C)");

            // Any exception while reading the embedded "DsMonitor.dsm.ico" stream is swallowed,
            // and the window keeps its default icon.
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                this.Icon = BitmapFrame.Create(assembly.GetManifestResourceStream(@"DsMonitor.dsm.ico"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 閉じるボタンのイベントハンドラーです。
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Windowのイベントハンドラーです。
        /// Windowの「×」ボタンがクリックされて、Window が閉じられた直後に通知されます。
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // リソースのリリース
            this.icon.Dispose();

            // This clears the owner unconditionally, so later MessageBoxView.Show calls without an
            // owner appear ownerless.
            MessageBoxView.DefaultOwner = null;
        }
    }

} // DsMonitor.View
