using System;
using System.Windows;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.Proxy
{
    /// <summary>
    /// Called when the window that shows a DTM user interface asks to be closed.
    /// </summary>
    internal delegate void HostWindowCloseRequest(HostWindowReference hostWindowReference);

    /// <summary>
    /// The frame's provider of windows for DTM user interfaces: the frame implements it and hands it in.
    /// </summary>
    internal interface IUiHost
    {
        /// <summary>
        /// The configuration, status facade and action sets are passed on to the frame, which
        /// decides how the window is shown.
        /// </summary>
        IUiHostWindow CreateWindow(HostWindowConfiguration configuration, IUiStatusFacade uiStatus, IStandardActions standardActions, IApplicationSpecificActions applicationSpecificActions);
    }

    /// <summary>
    /// A window supplied by the frame that shows one DTM user interface and reports loading and
    /// close requests through its events.
    /// </summary>
    internal interface IUiHostWindow
    {
        event Action UiControlLoaded;

        event Action UiCloseRequest;

        void HostWpfControl(UIElement control);

        void ForceClose();
    }

    /// <summary>
    /// Adds embedding of a native window handle, as an alternative to hosting a WPF control.
    /// </summary>
    internal interface IUiHostWindow2 : IUiHostWindow
    {
        bool SupportsHwndHosting { get; }

        void HostHwnd(IntPtr windowHandle);
    }
}
