/*
 * Signature of a callback that takes a window handle and a caller-supplied value and returns an
 * int.
 */
namespace Cynorix.ClrExtension.Common.Proxy
{
    using System;

    internal delegate int WindowEnumProc(IntPtr hwnd, IntPtr lparam);
}
