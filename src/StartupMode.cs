using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;

namespace DsMonitor
{
    /// <summary>
    /// 起動モードの種類です。
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum StartupMode
    {
        /// <summary>
        /// 通常の起動
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Windows起動時の起動
        /// </summary>
        Startup = 1,

        /// <summary>
        /// ワンタイムモードの起動
        /// </summary>
        OneTime = 2
    }
} // namespace DsMonitor
