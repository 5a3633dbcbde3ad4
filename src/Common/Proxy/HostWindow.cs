/*
 * Wraps an existing native window, given by its handle, as a WPF element. Building the host
 * reparents that window under the WPF parent, and destroying the host detaches the window again.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Cynorix.ClrExtension.Common.Proxy
{
    /// <summary>
    /// Hosts the surrogate's client window in a WPF frame window.
    /// </summary>
    internal class HostWindow : HwndHost
    {
        private readonly IntPtr _childHandle;

        public HostWindow(IntPtr childHandle)
        {
            this._childHandle = childHandle;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            NativeMethods.SetParent(this._childHandle, hwndParent.Handle);
            return new HandleRef(this, this._childHandle);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // The child is only detached here, not destroyed, so the window outlives the host.
            NativeMethods.SetParent(hwnd.Handle, IntPtr.Zero);
        }
    }
}
