/*
 * Hideable WPF window that lists the printers held by the shared PrinterMonitor resource, shows
 * the selected printer's details, and refreshes their status on a timer. Every close path only
 * hides it: Closing is cancelled, and Alt+F4 and the system close command are consumed in a Win32
 * message hook, so the one instance is reused. The timer runs only after StartTimer is called.
 * Each tick rescans and opens a separate error notification window when errors exist, this window
 * is hidden and none is open; closing that window rescans and can open a new one.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DsMonitor.Properties;
using DsMonitor.ViewModel;
using DsMonitor.Model;

namespace DsMonitor.View
{
    /// <summary>
    /// PrinterInformationWindow.xaml の相互通信ロジック
    /// </summary>
    public partial class PrinterInformationWindow : System.Windows.Window
    {
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int VK_F4 = 115;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

    	private DispatcherTimer timer = null;
    	private PrinterErrorNotificationWindow errNotificationWnd = null;
    	/// <summary>
    	/// False until Window_Loaded has run; decides whether a show request calls Show() or just
    	/// sets Visibility.
    	/// </summary>
    	private bool isShowWindow = false;
    	/// <summary>
    	/// Name of the last selected printer, used by RefrashPrinterMonitor to reselect it after
    	/// ScanPrinters replaces every view model.
    	/// </summary>
    	private String selectedPrinterName=String.Empty;


        /// <summary>
        /// Singleton
        /// </summary>
    	private static PrinterMonitor PrinterMonitor
		{
			// Looked up in application resources on every access, so all members work with the one
			// instance stored there.
			get { return (Application.Current.Resources["PrinterMonitor"] as PrinterMonitor); }
		}

        public PrinterInformationWindow()
        {
            this.InitializeComponent();

            // タイマの生成
            this.timer = new DispatcherTimer();
            // MonitorInterval is read in seconds, e.g. 30 gives a tick every 30 seconds; a
            // DispatcherTimer built here raises Tick on the UI thread.
            this.timer.Interval = TimeSpan.FromSeconds(Settings.Default.MonitorInterval);	// 指定秒数ごと
            this.timer.Tick += new EventHandler(this.Timer_Tick);

            isShowWindow = false;
        }

        private void PrinterInformationWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CloseWindowProc();
            // Cancelling keeps the window object alive so later show requests can reuse it.
            e.Cancel = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = I18nRepository.Get("PrinterInformationWindow", "Title", "DS monitor");
			this.HearderMessage.Content = I18nRepository.Get("PrinterInformationWindow", "Title", "DS monitor");
            this.PrinterInfoTimeLabel.Content = I18nRepository.Get("PrinterInformationWindow", "Time", "Update");
            this.PrinterNameListLabel.Content = I18nRepository.Get("PrinterInformationWindow", "PrinterNameList", "Name");
            this.StatusLabel.Content = I18nRepository.Get("PrinterInformationWindow", "Status", "Status");
            this.DescriptionLabel.Content = I18nRepository.Get("PrinterInformationWindow", "StatusDescription", "Details");
            this.MediaLabel.Content = I18nRepository.Get("PrinterInformationWindow", "Media", "Media size");
            this.FirmwareMatchingLabel.Content = I18nRepository.Get("PrinterInformationWindow", "FirmwareMatching", "FW match");
			this.MediaCountLabel.Content = I18nRepository.Get("PrinterInformationWindow", "MediaCount", "Media remaining");
			this.RfidMediaClassLabel.Content = I18nRepository.Get("PrinterInformationWindow", "RfidMediaClass", "Media Type");
            this.LifCountLabel.Content = I18nRepository.Get("PrinterInformationWindow", "LifeCount", "Life count");
            this.SerialNoLabel.Content = I18nRepository.Get("PrinterInformationWindow", "SerialNo", "Serial");
            this.MatteCountLabel.Content = I18nRepository.Get("PrinterInformationWindow", "MatteCount", "Matte count");
            this.FirmwareVersionLabel.Content = I18nRepository.Get("PrinterInformationWindow", "FirmwareVersion", "Firmware ver");
            this.ColorData300GroupBox.Header = I18nRepository.Get("PrinterInformationWindow", "ColorData300Title", "300dpi CWD");
            this.ColorData300InfomationLabel.Content = I18nRepository.Get("PrinterInformationWindow", "ColorData300Message", "The information will be displayed after printing with 300dpi mode.");
            this.ColorData300InfomationVersionLabel.Content = I18nRepository.Get("PrinterInformationWindow", "ColorData300Virsion", "Version");
            this.ColorData300InfomationChecksumLabel.Content = I18nRepository.Get("PrinterInformationWindow", "ColorData300Checksum", "Checksum");
            this.ColorData600GroupBox.Header = I18nRepository.Get("PrinterInformationWindow", "ColorData600Title", "600dpi CWD");
            this.ColorData600InfomationLabel.Content = I18nRepository.Get("PrinterInformationWindow", "ColorData600Message", "The information will be displayed after printing with 600dpi mode.");
            this.ColorData600InfomationVersionLabel.Content = I18nRepository.Get("PrinterInformationWindow", "ColorData600Virsion", "Version");
            this.ColorData600InfomationChecksumLabel.Content = I18nRepository.Get("PrinterInformationWindow", "ColorData600Checksum", "Checksum");
            this.TransparentCheckBox.Content = I18nRepository.Get("PrinterInformationWindow", "Transparent", "Transparent(_T)");
            this.RefreshButton.Content = I18nRepository.Get("PrinterInformationWindow", "Refresh", "Refresh(_R)");
            this.CloseButton.Content = I18nRepository.Get("PrinterInformationWindow", "Close", "Close(_C)");

            try
            {
                // ウィンドウアイコンの設定
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                // If the resource is absent the stream is null, BitmapFrame.Create throws, and the
                // window keeps its default icon.
                Icon = BitmapFrame.Create(myAssembly.GetManifestResourceStream("DsMonitor.dsm.ico"));

            }
            catch (Exception)
            {
                // アイコンロードエラーは無視する。
            }

            isShowWindow = true;
            // The window handle exists by Loaded; the hook lets WndProc see Win32 messages before
            // WPF handles them.
            HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            hwndSource.AddHook(WndProc);
        }

        /// <summary>
        /// Alt+F4 and the system close command (title bar button or system menu) both only hide the
        /// window; setting handled stops default processing, so no close is started.
        /// </summary>
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SYSKEYDOWN && wParam.ToInt32() == VK_F4)
            {
                this.Visibility = Visibility.Hidden;
                handled = true;
            }

            if(msg == WM_SYSCOMMAND && wParam.ToInt32() == SC_CLOSE)
            {
                this.Visibility = Visibility.Hidden;
                handled = true;
            }

            return IntPtr.Zero;
        }

		public void StartTimer()
		{
            if(timer != null)
            {
                timer.Start();
            }

		}

        /// <summary>
        /// Tray request to show the window; it does nothing while the error notification window is
        /// open. The first call uses Show(), after which Window_Loaded sets isShowWindow; later
        /// calls only make the hidden window visible again.
        /// </summary>
        public void taskTray_PrinterInfomationWindowShow(object sender, EventArgs e)
        {
            if (App.IsShowErrNotificasionWindow)
            {
                return;
            }

            if (!isShowWindow)
            {
                this.Show();
            } 
            else
            {
                this.Visibility = Visibility.Visible;
            }

            if (this.PrinterNameListiew.Items.Count > 0)
            {
                // Selecting the first printer raises SelectionChanged, which binds the detail
                // pane; any earlier selection is reset each time the window is shown.
                this.PrinterNameListiew.SelectedIndex = 0;
            }

            // Message boxes are owned by this window while it is shown; CloseWindowProc clears the
            // owner again.
            MessageBoxView.DefaultOwner = this;
        }

        public void taskTray_PrinterInfomationWindowRefrash(object sender, EventArgs e)
        {
            this.RefrashPrinterMonitor();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
		/// ウインドウの背景透過イベント
		/// </summary>
		private void TransparentCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (TransparentCheckBox.IsChecked.Value)
			{
				this.Opacity = 0.8;
			}
			else
			{
				this.Opacity = 1.0;
			}
		}

        private void refreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.RefrashPrinterMonitor();
        }

        /// <summary>
        /// ScanPrinters rebuilds Printers with new view models, so the old selection is found again
        /// by name, falling back to the first printer. Example: with "B" selected and the rescan
        /// returning A and C, A is selected; with no printers the selection becomes null.
        /// </summary>
        private void RefrashPrinterMonitor()
        {
            if (PrinterMonitor.IsFirmwareUpdating)
            {
                return;
            }

            PrinterMonitor.ScanPrinters();

            PrinterViewModel[] printers = PrinterMonitor.Printers.ToArray();

            // String equality here is ordinal and case-sensitive.
            var q = from item in printers where item.Name == this.selectedPrinterName select item;
            var printer = q.FirstOrDefault();

            if(printer == null && printers.Length > 0)
            {
                printer = printers[0];
            }

			// A changed selection raises SelectionChanged, which binds the detail pane and stores
			// the name for the next refresh.
			this.PrinterNameListiew.SelectedItem = printer;
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWindowProc();
        }

        private void CloseWindowProc()
        {
            this.Visibility = Visibility.Hidden;
            MessageBoxView.DefaultOwner = null;
        }

        private void PrinterNameListiew_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
			// The index is applied to PrinterMonitor.Printers, so this relies on the list view
			// showing that collection in the same order.
			int index = PrinterNameListiew.SelectedIndex;
            if (index >= 0)
			{
                this.PrinterDetail.DataContext = PrinterMonitor.Printers[index];
                this.selectedPrinterName = PrinterMonitor.Printers[index].Name;
			}
			else
			{
				// The details are unbound, but selectedPrinterName is kept so a later refresh can
				// reselect that printer.
				this.PrinterDetail.DataContext = null;
			}
       	}

		private void Timer_Tick(object sender, EventArgs e)
		{
            // Ticks arriving while a firmware update's modal wait dialog is open return here
            // without scanning.
            if (PrinterMonitor.IsFirmwareUpdating)
            {
                return;
            }

            App app = (App)Application.Current;
            app.ShowTaskTrayIcon();
            
            // プリンタ稼動情報の取得
            PrinterMonitor.ScanPrinterInformations();

            // ScanPrinterInformations refreshes the existing view models in place and rebuilds
            // ErrorNotifications, whose count decides whether a notification window opens.
            ShowErrNotificationWindowProc(PrinterMonitor.ErrorNotifications.Count);
		}

        private void errNotificationWnd_Closed(object sender, EventArgs e)
        {
            // The flag is cleared before rescanning so a new window can open; while errors remain
            // and this window is hidden, closing the notification reopens one straight away.
            this.errNotificationWnd = null;
            App.IsShowErrNotificasionWindow = false;

            // プリンタ稼動情報の取得
            PrinterMonitor.ScanPrinterInformations();

            ShowErrNotificationWindowProc(PrinterMonitor.ErrorNotifications.Count);
        }

        /// <summary>
        /// Example: with ErrorCheck on, this window hidden, no notification window open and two
        /// errors, a new notification window opens; the same with this window visible opens none.
        /// </summary>
        private void ShowErrNotificationWindowProc(int errorCount)
        {
            if (!Settings.Default.ErrorCheck)
            {
                return;
            }

            // トレイアイコンメニューからエラー通知専用ウィンドウを表示されているときは、エラー通知制御は動作しない
            if (this.Visibility != Visibility.Visible && !App.IsShowErrNotificasionWindow && !App.IsShutdown && errorCount > 0)
            {
                // Set before Show so ticks and tray show requests see an open notification window
                // and back off.
                App.IsShowErrNotificasionWindow = true;
                this.errNotificationWnd = new PrinterErrorNotificationWindow();
                this.errNotificationWnd.Closed += new EventHandler(errNotificationWnd_Closed);
                this.errNotificationWnd.Show();
                
            }
        }

    }
}
