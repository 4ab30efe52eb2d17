/*
 * Holds the printer view models and error notifications that the window binds to, and refreshes
 * them in two ways: ScanPrinters rebuilds the list from the Win32_Printer enumeration, while
 * ScanPrinterInformations updates the existing entries matched by name. Both then log the gathered
 * information, offer firmware updates for mismatched printers and rebuild ErrorNotifications;
 * IsScanning turns a reentrant call into a no-op. The tables read by LoadFirmwareTables feed
 * firmware matching and BuildFirmwareData. An update writes to the printer on a BackgroundWorker
 * while a modal wait dialog holds the UI thread, and the completion handler records the outcome
 * and closes that dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DsMonitor.Model;
using DsMonitor.Properties;
using System.ComponentModel;
using System.IO;

namespace DsMonitor.ViewModel
{
    public class PrinterMonitor
    {
        /// <summary>
        /// Bundles the printer and firmware data into the single argument RunWorkerAsync accepts.
        /// </summary>
        private class UpdateFirmwareArgument
        {
            public PrinterViewModel Printer { get; set; }
            public FirmwareData FirmwareData { get; set; }

            public UpdateFirmwareArgument(PrinterViewModel printer, FirmwareData firmwareData)
            {
                this.Printer = printer;
                this.FirmwareData = firmwareData;
            }
        }


        private FirmwareTable _FirmwareTable = new FirmwareTable();
        private ColorDataTable _ColorDataTable = new ColorDataTable();

        private ObservableCollection<PrinterViewModel> _Printers = new ObservableCollection<PrinterViewModel>();
        private List<PrinterErrorNotification> _ErrorNotifications = new List<PrinterErrorNotification>();
        /// <summary>
        /// One worker serves every update; UpdateFirmware waits in ShowDialog until completion
        /// before returning, so its calls run one after another.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();

        private View.WaitPopupDialog waitPopupDialog;
        /// <summary>
        /// Written by UpdateFirmware_Completed and read by ScanFirmwareMatching_One once
        /// UpdateFirmware returns.
        /// </summary>
        private bool success_UpdateFirmware;

        /// <summary>
        /// プリンタ情報取得処理中
        /// </summary>
        public bool IsScanning { get; private set; }
        /// <summary>
        /// ファームウェア更新処理中
        /// </summary>
        public bool IsFirmwareUpdating { get; private set; }

        /// <summary>
        /// プリンタ情報
        /// </summary>
        public ObservableCollection<PrinterViewModel> Printers
        {
            // The live collection: ScanPrinters clears and refills it, which bound views see as a
            // reset followed by additions.
            get { return this._Printers; }
        }

        /// <summary>
        /// エラー通知
        /// </summary>
        public List<PrinterErrorNotification> ErrorNotifications
        {
            get { return this._ErrorNotifications; }
        }

        public PrinterMonitor()
        {
            this._worker.DoWork += new System.ComponentModel.DoWorkEventHandler(UpdateFirmware_DoWork);
            // DoWork runs on a thread-pool thread; RunWorkerCompleted runs on the calling thread
            // when it has a synchronization context, such as the WPF UI thread.
            this._worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpdateFirmware_Completed);
        }

        /// <summary>
        /// ファームウェアファイルを最新の情報が取得できる状態に更新する
        /// </summary>
        /// <returns>true:正常終了 false:処理失敗</returns>
        public bool LoadFirmwareTables()
        {
            // Any exception leaves the result false. Example: if the firmware table loads but the
            // colour table file is missing, the method returns false though the firmware table is
            // already loaded.
            bool result = false;

            try
            {
                string directory = ApplicationModule.FirmwareUpdateDirectory;
                this._FirmwareTable.Load(Path.Combine(directory, "FirmwareTable.csv"));
                this._ColorDataTable.Load(Path.Combine(directory, "ColorDataTable.csv"));

                result = true;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// プリンタ監視を行う
        /// </summary>
        public void ScanPrinters()
        {
            // The firmware prompts and wait dialog run nested message loops in which timer ticks
            // and tray refreshes can call back in; this guard makes such calls return at once.
            if (this.IsScanning)
            {
                return;
            }

            try
            {
                this.IsScanning = true;

                this._Printers.Clear();

                List<PrinterInformation> printerInfos = new List<PrinterInformation>();
                // Sorted by name with the default, culture-sensitive string comparer.
                foreach (var printerViewModel in this.ScanPrinterViewModels().OrderBy(p => p.Name))
                {
                    printerInfos.Add(printerViewModel.PrinterInformation);
                    this._Printers.Add(printerViewModel);
                }

                // 監視ログ書き込み
                PrinterInfoTrace.Write(printerInfos.ToArray());

                //ファームウェア更新確認
                this.ScanFirmwareMatching();

                // エラー通知
                this.ScanErrorNotifications();
            }
            finally
            {
                // Reset even when the scan throws; the exception still reaches the caller.
                this.IsScanning = false;
            }
        }

        /// <summary>
        /// プリンタ機種判定しViewModelを作成する
        /// </summary>
        private List<PrinterViewModel> ScanPrinterViewModels()
        {
            List<PrinterViewModel> printers = new List<PrinterViewModel>();

            // One timestamp for the whole scan, so all rows show the same update time.
            DateTime timestamp = DateTime.Now;

            var printerInfos = Win32_Printer.GetPrinters();
            foreach (var item in printerInfos)
            {
                if(item.WorkOffline)
                {
                    continue;
                }

                // Offline printers, and those for which the factory returns null, are left out of
                // the list.
                var printerViewModel = PrinterViewModelFactory.Create(item.DriverName, item.PortName);
                if (printerViewModel != null)
                {
                    printerViewModel.Name = item.Name;

                    // A printer with queued jobs is only marked printing; its information and
                    // firmware match are queried only when its queue is empty. The full scan
                    // passes true to UpdateInformation, the periodic refresh false.
                    if (item.Jobs > 0)
                    {
                        printerViewModel.SetStatusToPrinting();
                    }
                    else
                    {
                        printerViewModel.UpdateInformation(true);
                        printerViewModel.UpdateFirmwareMatching(this._FirmwareTable.Items);
                    }

                    printerViewModel.Time = timestamp;

                    printers.Add(printerViewModel);
                }
            }

            return printers;
        }

        /// <summary>
        /// プリンタ情報を再取得する
        /// </summary>
        public void ScanPrinterInformations()
        {
            if (this.IsScanning)
            {
                return;
            }

            try
            {
                this.IsScanning = true;

                DateTime timestamp = DateTime.Now;
                
                // プリンタ情報取得
                List<PrinterInformation> printerInfos = new List<PrinterInformation>();
                var printerInfo = Win32_Printer.GetPrinters();
                foreach (var printerViewModel in this._Printers.ToArray())
                {
                    var q = from item in printerInfo where item.Name == printerViewModel.Name select item;
                    var target = q.FirstOrDefault();

                    // Printers no longer reported keep their old data and Time, and new printers
                    // appear only after ScanPrinters; unlike ScanPrinters, this loop does not skip
                    // offline printers.
                    if (target != null)
                    {
                        if (target.Jobs > 0)
                        {
                            printerViewModel.SetStatusToPrinting();
                        }
                        else
                        {
                            printerViewModel.UpdateInformation(false);
                            printerViewModel.UpdateFirmwareMatching(this._FirmwareTable.Items);
                        }

                        printerViewModel.Time = timestamp;

                        // 監視ログ書き込み
                        printerInfos.Add(printerViewModel.PrinterInformation);
                    }
                }

                // 監視ログ書き込み
                PrinterInfoTrace.Write(printerInfos.ToArray());

                //ファームウェア更新確認
                this.ScanFirmwareMatching();

                // エラー通知
                this.ScanErrorNotifications();
            }
            finally
            {
                this.IsScanning = false;
            }

        }

        private void ScanFirmwareMatching()
        {
            // The FirmwareCheck setting turns the whole firmware update dialogue off.
            if (!Settings.Default.FirmwareCheck)
            {
                return;
            }

            foreach (PrinterViewModel item in this._Printers.ToArray())
            {
                // Each online, idle printer whose firmware does not match runs the full prompt and
                // update sequence in turn.
                if (!item.IsOffline && !item.IsPrinting && !item.IsMatchingFirmware)
                {
                    this.ScanFirmwareMatching_One(item);
                }
            }
        }

        private void ScanFirmwareMatching_One(PrinterViewModel printer)
        {
            string downloadUrl = I18nRepository.Get("MessageBox", "DownloadUrl");

            // Null when the media class has no valid firmware row, a colour data row is missing or
            // invalid, or a file cannot be read; the user is then told no firmware was found and
            // nothing is written.
            FirmwareData firmwareData = this.BuildFirmwareData(printer.RfidMediaClass);
            if (firmwareData == null)
            {
                MessageBoxViewModel.Show("NotFoundFirmware", printer.Name, downloadUrl);
                return;
            }

            // ファームウェア更新確認
            int dpi = printer.GetCurrentColorDataDpi();
            // The printer's current colour data dpi selects which version pair the prompt shows;
            // firmwareData carries both the 300 and 600 dpi sets regardless.
            MessageBoxResult result = MessageBoxViewModel.Show("ConfirmFirmwareUpdate",
                printer.Name, printer.FirmwareVersion, printer.GetColorDataVersion(dpi), firmwareData.Version, firmwareData.GetColorDataVersion(dpi), downloadUrl);

            if (result == MessageBoxResult.No)
            {
                MessageBoxViewModel.Show("NoUpdateFirmware", printer.Name, printer.FirmwareVersion, printer.GetColorDataVersion(dpi), firmwareData.Version, firmwareData.GetColorDataVersion(dpi), downloadUrl);
                return;
            }

            // Repeats the update until it succeeds or the user answers No to the retry prompt.
            // Example: a failure answered Yes runs the update again; a success then breaks with
            // result still not No, so the closing NoRetry message is skipped.
            do
            {
                // ファームウェア更新
                this.UpdateFirmware(printer, firmwareData);

                // 更新完了
                if (this.success_UpdateFirmware)
                {
                    break;
                }

                // リトライ確認
                result = MessageBoxViewModel.Show("ConfirmRetryFirmwareUpdate", printer.Name);
            }
            while (result != MessageBoxResult.No);

            // リトライ見送り
            if (result == MessageBoxResult.No)
            {
                MessageBoxViewModel.Show("NoRetryFirmwareUpdate", printer.Name);
            }
        }

        /// <summary>
        /// When called on the UI thread, RunWorkerCompleted is posted there and cannot run until
        /// ShowDialog starts its message loop, so the handler finds waitPopupDialog assigned, and
        /// closing it lets ShowDialog return after the worker has finished.
        /// </summary>
        private void UpdateFirmware(PrinterViewModel printer, FirmwareData firmwareData)
        {
            try
            {
                // While true, the window's timer and refresh handlers skip their scans; finally
                // clears it even if starting the worker or dialog throws.
                this.IsFirmwareUpdating = true;
                this._worker.RunWorkerAsync(new UpdateFirmwareArgument(printer, firmwareData));

                // ファームウェア更新中のため、[WaitPopup]ボタン有効による[Remove Printer]ボタン押下防止
                this.waitPopupDialog = View.WaitPopup.Create();
                this.waitPopupDialog.ShowDialog();
            }
            finally
            {
                this.IsFirmwareUpdating = false;
            }
        }

        // ファームウェア更新
        private void UpdateFirmware_DoWork(object sender, DoWorkEventArgs e)
        {
            UpdateFirmwareArgument arg = e.Argument as UpdateFirmwareArgument;
            // Runs on the worker thread; the bool from the printer's update travels back via
            // e.Result.
            e.Result = arg.Printer.UpdateFirmware(arg.FirmwareData);
        }

        // ファームウェア更新後の画面処理
        private void UpdateFirmware_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception in the worker or a non-bool result counts as failure. e.Result
            // rethrows the worker's exception, so it is read only when there is none.
            this.success_UpdateFirmware = (e.Error == null) && ((e.Result as bool?) ?? false);

            // Closing the dialog ends the ShowDialog call in UpdateFirmware.
            this.waitPopupDialog.Close();
            this.waitPopupDialog = null;
        }


        /// <summary>
        /// ファームウェア更新に必要なデータを取得する
        /// </summary>
        /// <returns>ファームウェア情報</returns>
        private FirmwareData BuildFirmwareData(string mediaClass)
        {
            // The firmware row names the 300 and 600 dpi colour data versions, which are looked up
            // in the colour table; any missing or invalid row yields null.
            var firmwareItem = this._FirmwareTable.Query(mediaClass);
            if (firmwareItem == null || !firmwareItem.IsValid)
            {
                return null;
            }

            var colorDataItem300 = this._ColorDataTable.Query(firmwareItem.ColorDataVersion_300);
            if (colorDataItem300 == null || !colorDataItem300.IsValid)
            {
                return null;
            }

            var colorDataItem600 = this._ColorDataTable.Query(firmwareItem.ColorDataVersion_600);
            if (colorDataItem600 == null || !colorDataItem600.IsValid)
            {
                return null;
            }

            FirmwareData firmwareData = null;
            try
            {
                firmwareData = new FirmwareData();
                firmwareData.Version = firmwareItem.FirmwareVersion;
                // Any exception while reading the three files, such as a missing file, is caught
                // below and also yields null.
                firmwareData.Data = File.ReadAllBytes(firmwareItem.FirmwareFilePath);

                firmwareData.ColorData300.Version = firmwareItem.ColorDataVersion_300;
                firmwareData.ColorData300.Checksum = colorDataItem300.ColorDataChecksum;
                firmwareData.ColorData300.Data = File.ReadAllBytes(firmwareItem.ColorDataFilePath_300);

                firmwareData.ColorData600.Version = firmwareItem.ColorDataVersion_600;
                firmwareData.ColorData600.Checksum = colorDataItem600.ColorDataChecksum;
                firmwareData.ColorData600.Data = File.ReadAllBytes(firmwareItem.ColorDataFilePath_600);
            }
            catch
            {
                // ファームウェア情報の取得失敗
                firmwareData = null;
            }

            return firmwareData;
        }

        /// <summary>
        /// エラー通知情報の更新
        /// </summary>
        private void ScanErrorNotifications()
        {
            // エラー通知情報の初期化
            _ErrorNotifications.Clear();

            // 該当情報の設定
            foreach (var printer in this._Printers.ToArray())
            {
                // Rebuilt from scratch on each scan; only printers flagged IsError are copied, by
                // name, status and description, so the list does not follow later view model
                // changes.
                if (printer.IsError)
                {
                    PrinterErrorNotification item = new PrinterErrorNotification();
                    item.Name = printer.Name;
                    item.Status = printer.Status;
                    item.StatusDescription = printer.StatusDescription;

                    _ErrorNotifications.Add(item);
                }
            }
        }

    }
}
