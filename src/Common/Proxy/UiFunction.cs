/*
 * Shows a DTM user interface that runs in the surrogate process inside a window supplied by a UI
 * host. Create asks the host for a window and passes status and action objects only when the
 * function supports non-modal use. It also subscribes to the window's load and close events. Show
 * must follow Create; it asks the surrogate for a client window handle and embeds that handle in
 * the window. Close unsubscribes and forces the window shut. A close request from the frame goes
 * to the stored handler together with this instance's Id.
 */
using System;
using System.Windows;
using Cynorix.Dtm.Ui;
using RemoteProxies = Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;

namespace Cynorix.ClrExtension.Common.Proxy
{
	internal class UiFunction
	{
		private readonly SurrogateProcess _surrogateProcess;
		private readonly IUiHost _uiHost;
		private readonly IDtmUiFunction _dtmUiFunction;
		private readonly IUiStatusFacade _uiStatus;
		private HostWindowCloseRequest _closeRequest;

		public UiFunction(SurrogateProcess surrogateProcess, IUiHost uiHost, IDtmUiFunction dtmUiFunction, IUiStatusFacade uiStatus)
		{
			_surrogateProcess = surrogateProcess;
			_uiHost = uiHost;
			_dtmUiFunction = dtmUiFunction;
			_uiStatus = uiStatus;
			// A fresh random id per instance, handed to the close handler so it knows which window
			// asked to close.
			this.Id = new HostWindowReference(Guid.NewGuid());
		}

		public IUiHostWindow Window { get; private set; }
		public HostWindowReference Id { get; private set; }

		public void Create(HostWindowConfiguration configuration, HostWindowCloseRequest closeRequestHandler)
		{
			_closeRequest = closeRequestHandler;

			if (_dtmUiFunction is IDtmUiFunctionNonModal)
			{
				IDtmUiFunctionNonModal nonModalSupport = _dtmUiFunction as IDtmUiFunctionNonModal;
                IStandardActions standardActions = null;
                IApplicationSpecificActions applicationSpecificActions = null;
                
                // If StandardActions throws, both values stay null; if only CustomActions throws,
                // the standard actions already read are still passed on.
                try
                {
                    standardActions = nonModalSupport.StandardActions;
                    applicationSpecificActions = nonModalSupport.CustomActions;
                }
                catch
                {
                }
				
				this.Window = _uiHost.CreateWindow(configuration, _uiStatus,
                    standardActions,
                    applicationSpecificActions);
			}
			else
			{
				this.Window = _uiHost.CreateWindow(configuration, null, null, null);
			}

			this.Window.UiControlLoaded += HandleUiControlLoaded;
			this.Window.UiCloseRequest += HandleCloseRequestByFrameUi;
		}

		public void Show()
		{
			RemoteProxies.RemoteProxyBase asRemoteFunction = _dtmUiFunction as RemoteProxies.RemoteProxyBase;
			if (asRemoteFunction == null)
			{
				throw new ApplicationException("The UI Function should be a Remote Proxy here.");
			}

			if (this.Window == null)
			{
				throw new ApplicationException("The Window has not been created yet.");
			}

			// May restart nothing: CreateClientWindow throws InvalidOperationException when the
			// surrogate is not running.
			IntPtr remoteUiHandle = _surrogateProcess.CreateClientWindow(asRemoteFunction.ObjectReference);

			// A window that can host a native handle takes it directly; any other window gets it
			// wrapped in a HostWindow WPF element.
			if (this.Window is IUiHostWindow2 && ((IUiHostWindow2)this.Window).SupportsHwndHosting)
			{
				((IUiHostWindow2)this.Window).HostHwnd(remoteUiHandle);
			}
			else
			{
				// Create CYNORIX HostWindow
				HostWindow wpfHost = new HostWindow(remoteUiHandle);
				this.Window.HostWpfControl(wpfHost);
			}
		}

		public void Close()
		{
			// Handlers are removed before ForceClose, so events raised while closing no longer
			// reach this instance.
			this.Window.UiControlLoaded -= HandleUiControlLoaded;
			this.Window.UiCloseRequest -= HandleCloseRequestByFrameUi;
			this.Window.ForceClose();
		}

		private void HandleUiControlLoaded()
		{
			// Only control functions are told that the control has loaded; other function types
			// ignore the event.
			IDtmUiControlFunction controlFunction = _dtmUiFunction as IDtmUiControlFunction;
			if (controlFunction != null)
			{
				controlFunction.ControlLoaded();
			}
		}

		private void HandleCloseRequestByFrameUi()
		{
			// _closeRequest is set in Create before the subscription, so it is assigned whenever
			// this handler can run.
			_closeRequest(this.Id);
		}
	}
}
