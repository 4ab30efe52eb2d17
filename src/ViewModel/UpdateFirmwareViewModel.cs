using System.Diagnostics.CodeAnalysis;
using DsMonitor.Common;
using DsMonitor.Model;
using System.Windows;
using DsMonitor.View;

namespace DsMonitor.ViewModel
{
    /// <summary>
    /// ファームアップを行う時に使用するイベントハンドラです。
    /// </summary>
    public delegate bool UpdateFirmwareHandler(FirmwareData firmwareData);
} // namespace DsMonitor.ViewModel
