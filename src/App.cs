/*
 * Runs the startup sequence: it loads localized strings, parses the command line into a
 * StartupMode, allows only one running instance, creates the tray icon and status window, loads
 * firmware tables, scans printers and shows error notifications until none remain. In OneTime mode
 * no tray is created, and the app quits after the scan, optionally after a completion message.
 * Otherwise the status window timer starts and initialization is marked finished. The static flags
 * are shared with TaskTray, which reads them to decide whether the status window may open and sets
 * IsShutdown when Quit is chosen.
 */
using System;
using System.Windows;
using DsMonitor.View;
using DsMonitor.ViewModel;
using DsMonitor.Model;
using DsMonitor.Properties;
using System.Threading;
using System.IO;
using System.Globalization;

namespace DsMonitor
{
    public partial class App : Application
    {
        /// <summary>
        /// Created only by ShowTaskTray outside OneTime mode; StartTimer is reached only after the
        /// one-time branch has returned, so the window is set by then.
        /// </summary>
        private PrinterInformationWindow printerInfoWindow;

        /// <summary>
        /// Null in OneTime mode and whenever startup stops before ShowTaskTray, hence the null
        /// check on exit.
        /// </summary>
        private TaskTray taskTray;

        private bool isShowOnetimeLastMessage = false;

        public StartupMode StartupMode { get; set; }

        public static bool IsShutdown { get; set; }

        /// <summary>
        /// True only while the error-dialog loop runs; TaskTray lets the status window open then,
        /// even before initialization has finished.
        /// </summary>
        public static bool IsShowErrNotificasionWindow { get; set; }

        public static bool IsInisializeFinished { get; set; }

        /// <summary>
        /// タスクトレイアイコンを表示する
        /// </summary>
        public void ShowTaskTrayIcon()
        {
            taskTray.ShowNotifyIcon();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                IsShutdown = false;

                IsInisializeFinished = false;

                // Its result is not checked, so startup continues without a language file.
                I18nRepository.Load(CultureInfo.CurrentCulture);

                MessageBoxViewModel.Showing += new MessageBoxHandler(MessageBoxView.Show);

                // Must run before the logon check below, since it sets StartupMode and, for
                // /onetime, the check settings.
                ParseCommandLine();

                // 起動スケジュール
                if (!Settings.Default.RunOnLogon && this.StartupMode == StartupMode.Startup)
                {
                    // A /startup launch with logon start disabled quits quietly before the mutex
                    // is taken, so it never blocks a later launch.
                    Shutdown();
                    return;
                }

                if (!AppMutex.Create())
                {
                    MessageBoxView.Show("AlreadyRunningApplication");
                    Shutdown();
                    return;
                }
                if (this.StartupMode != StartupMode.OneTime)
                {
                    // Thread.Sleep takes milliseconds here and blocks the UI thread for that long;
                    // OneTime runs skip the wait.
                    Thread.Sleep(Settings.Default.RunSleepTime); //起動時にこのプロセス以外でプリンターを使っている可能性を排除
                }
                IsShowErrNotificasionWindow = false;

                var printerMonitor = Resources["PrinterMonitor"] as PrinterMonitor;
                // The tray is created before the firmware load and scan, so the icon is already
                // shown while they run.
                ShowTaskTray(this.StartupMode, printerMonitor);

                // ファームウェアテーブルを読み込む
                if (!printerMonitor.LoadFirmwareTables())
                {
                    MessageBoxView.Show("FailStartApplication");
                    Shutdown();
                    return;
                }

                printerMonitor.ScanPrinters();
                CheckErrorNotifications(printerMonitor);

                if (this.StartupMode == StartupMode.OneTime)
                {
                    if (isShowOnetimeLastMessage)
                    {
                        MessageBoxView.Show("OneTimeModeCompleted");
                    }
                    Shutdown();
                    return;
                }
                printerInfoWindow.StartTimer();

                IsInisializeFinished = true;
            }
            catch(Exception ex)
            {
                IsShutdown = true;
                // Showing the message can itself throw; that is swallowed so Shutdown still runs.
                try
                {
                    MessageBoxView.Show("Caution", ex.Message);
                }
                catch
                {
                }
                Shutdown();
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                MessageBoxView.Show("Caution", e.Exception.Message);
                // Marking the exception handled keeps the application running; if the message box
                // throws, Handled stays false and WPF's default handling ends the process.
                e.Handled = true;
            }
            catch
            {
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (taskTray != null)
                taskTray.Dispose();
        }

        /// <summary>
        /// 引数を解析します。
        /// </summary>
        private void ParseCommandLine()
        {
            this.StartupMode = StartupMode.Normal;

            // Index 0 holds the executable path, so the mode switch is args[1], compared
            // case-insensitively; for example '/ONETIME /f /m' gives OneTime with firmware checks
            // and the final message turned off.
            var args = Environment.GetCommandLineArgs();
            if (args.Length >= 2)
            {
                string option = args[1];
                if (string.Compare(option, "/startup", true) == 0)
                {
                    this.StartupMode = StartupMode.Startup;
                }
                else if (string.Compare(option, "/onetime", true) == 0)
                {
                    this.StartupMode = StartupMode.OneTime;

                    ParseCommandLineOnetimeOption(args);
                }
            }
        }

        private void ParseCommandLineOnetimeOption(string[] args)
        {
            // Both checks are forced on first, then later arguments can only switch them off.
            Settings.Default.FirmwareCheck = true;
            Settings.Default.ErrorCheck = true;

            //default is true
            isShowOnetimeLastMessage = true;

            if (args.Length >= 3)
            {
                for (int i = 2; i < args.Length; i++)
                {
                    string option = args[i];
                    if (string.Compare(option, "/F", true) == 0)
                    {
                        Settings.Default.FirmwareCheck = false;
                    }
                    else if (string.Compare(option, "/S", true) == 0)
                    {
                        Settings.Default.ErrorCheck = false;
                    }
                    else if (string.Compare(option, "/M", true) == 0)
                    {
                        isShowOnetimeLastMessage = false;
                    }
                }
            }
        }

        private void CheckErrorNotifications(PrinterMonitor printerMonitor)
        {
            if (Settings.Default.ErrorCheck && printerMonitor.ErrorNotifications.Count > 0)
            {
                //ダイアログ表示中は非表示
                IsShowErrNotificasionWindow = true;
                // Each pass shows a modal dialog and then rescans, so the loop ends only when a
                // rescan leaves no notifications or shutdown is requested.
                while (printerMonitor.ErrorNotifications.Count > 0)
                {
                    if (IsShutdown)
                    {
                        break;
                    }

                    PrinterErrorNotificationWindow notifyWindow = new PrinterErrorNotificationWindow();
                    notifyWindow.ShowDialog();

                    // メッセージを表示した際にユーザが操作した結果、またスキャンが必要になった場合に対応
                    printerMonitor.ScanPrinterInformations();
                }
            }
            IsShowErrNotificasionWindow = false;
        }

        private void ShowTaskTray(StartupMode startupMode, PrinterMonitor printerMonitor)
        {
            if (startupMode != StartupMode.OneTime)
            {
                // タスクトレイ初期化
                taskTray = new TaskTray();
                taskTray.PrinterMonitor = printerMonitor;

                // プリンタステータス情報
                printerInfoWindow = new PrinterInformationWindow();
                taskTray.PrinterInfomationWindowShow += new EventHandler(printerInfoWindow.taskTray_PrinterInfomationWindowShow);
                taskTray.PrinterInfomationWindowRefrash += new EventHandler(printerInfoWindow.taskTray_PrinterInfomationWindowRefrash);
            }
        }
    }
}
