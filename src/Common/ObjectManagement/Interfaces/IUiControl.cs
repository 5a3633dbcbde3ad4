namespace Cynorix.ClrExtension.Common.ObjectManagement.Interfaces
{
    using System.Drawing;

    /// <summary>
    /// A DTM's WinForms or WPF control, handed across the pipe.
    /// </summary>
    internal interface IUiControl
    {
        /// <summary>
        /// Returns the control's current size as a plain Size value.
        /// </summary>
        Size GetControlSize();
    }
}
