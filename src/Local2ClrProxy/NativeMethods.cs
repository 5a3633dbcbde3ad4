using System;
using System.Runtime.InteropServices;

namespace Cynorix.ClrExtension.Common.Proxy
{
    internal static class NativeMethods
    {
        internal enum ProcessDpiAwareness
        {
            DpiUnaware = 0,
            SystemDpiAware = 1,
            PerMonitorDpiAware = 2
        }

        [DllImport("user32.dll")]
        internal static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool BringWindowToTop(IntPtr hWnd);

        [DllImport("user32.dll")]
        internal static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsProcessDPIAware();

        /// <summary>
        /// GetProcessDpiAwareness of shcore.dll (Windows 8.1 and later); false where the function is missing.
        /// </summary>
        internal static bool SafeGetProcessDpiAwareness(out ProcessDpiAwareness awareness)
        {
            awareness = ProcessDpiAwareness.DpiUnaware;
            try
            {
                return GetProcessDpiAwareness(IntPtr.Zero, out awareness) == 0;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }

        [DllImport("shcore.dll")]
        private static extern int GetProcessDpiAwareness(IntPtr hProcess, out ProcessDpiAwareness value);
    }
}
