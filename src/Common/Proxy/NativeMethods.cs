using System;
using System.Runtime.InteropServices;

namespace Cynorix.ClrExtension.Common.Proxy
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Values follow the Windows PROCESS_DPI_AWARENESS enumeration, because they are marshalled
        /// unchanged to and from shcore.dll.
        /// </summary>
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

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetProcessDPIAware();

        /// <summary>
        /// GetProcessDpiAwareness of shcore.dll (Windows 8.1 and later); false where the function is missing.
        /// </summary>
        internal static bool SafeGetProcessDpiAwareness(out ProcessDpiAwareness awareness)
        {
            // The local must be assigned before the lambda captures it. It stays DpiUnaware when
            // the call throws.
            var value = ProcessDpiAwareness.DpiUnaware;
            // IntPtr.Zero asks about the current process.
            var found = CallIfPresent(() => GetProcessDpiAwareness(IntPtr.Zero, out value));
            awareness = value;
            return found;
        }

        /// <summary>
        /// SetProcessDpiAwareness of shcore.dll; false where the function is missing.
        /// </summary>
        internal static bool SafeSetProcessDpiAwareness(ProcessDpiAwareness awareness)
        {
            return CallIfPresent(() => SetProcessDpiAwareness(awareness));
        }

        /// <summary>
        /// Calls a function that returns an HRESULT: true for S_OK, false for an error or where the function is missing.
        /// </summary>
        private static bool CallIfPresent(Func<int> call)
        {
            try
            {
                // Only S_OK (0) counts as success; every other HRESULT gives false, success codes
                // included.
                return call() == 0;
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

        [DllImport("shcore.dll")]
        private static extern int SetProcessDpiAwareness(ProcessDpiAwareness value);
    }
}
