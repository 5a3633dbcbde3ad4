// Empty WPF type shells for running under Mono, which has no WPF: only the members src/ names.
using System.Runtime.InteropServices;

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public double Width { get; set; }

        public double Height { get; set; }
    }

    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxImage
    {
        None
    }

    public enum MessageBoxResult
    {
        None
    }
}

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
    }
}

namespace System.Windows.Interop
{
    public abstract class HwndHost : FrameworkElement
    {
        protected abstract HandleRef BuildWindowCore(HandleRef hwndParent);

        protected abstract void DestroyWindowCore(HandleRef hwnd);
    }
}
