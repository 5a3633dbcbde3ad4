// Empty WPF type shell for running under Mono, which has no WPF: only the members src/ names.
namespace System.Windows
{
    public class UIElement
    {
        public Size DesiredSize
        {
            get { return Size.Empty; }
        }

        public void Measure(Size availableSize)
        {
        }
    }
}
