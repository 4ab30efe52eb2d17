/*
 * Creates a WaitPopupDialog owned by MessageBoxView.DefaultOwner when one is set, and otherwise by
 * the calling thread's active Win32 window through WindowInteropHelper.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace DsMonitor.View
{
    public static class WaitPopup
    {
        [DllImport("user32.dll")]
        static extern IntPtr GetActiveWindow();

        public static WaitPopupDialog Create()
        {
            if (MessageBoxView.DefaultOwner != null)
            {
                return Create(MessageBoxView.DefaultOwner);
            }
            WaitPopupDialog popup = new WaitPopupDialog();
            var helper = new WindowInteropHelper(popup);
            // GetActiveWindow returns zero when the calling thread has no active window, which
            // leaves the popup without an owner.
            helper.Owner = GetActiveWindow();
            return popup;
        }

        public static WaitPopupDialog Create(System.Windows.Window owner)
        {
            return new WaitPopupDialog { Owner = owner };
        }
    }
}
