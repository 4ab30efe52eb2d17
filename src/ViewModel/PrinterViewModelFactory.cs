namespace DsMonitor.ViewModel
{
    /// <summary>
    /// プリンターファクトリー
    /// </summary>
    public static class PrinterViewModelFactory
    {
        /// <summary>
        /// プリンターを作成します。
        /// </summary>
        /// <param name="driverName">プリンタードライバー名</param>
        /// <param name="portName">プリンターポート名</param>
        /// <returns>プリンター</returns>
        public static PrinterViewModel Create(string driverName, string portName)
        {
            // Only the "DS-RX1" driver name is supported, compared exactly and case-sensitively.
            // Any other driver gets null, so callers must skip null results.
            if (driverName != "DS-RX1")
            {
                return null;
            }
            return new DsPrinterViewModel(portName);
        }
    }

} // namespace DsMonitor.ViewModel
