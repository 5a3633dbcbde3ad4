/*
 * Hosts DTM objects in a separate surrogate process that starts on demand and stops when idle. The
 * first call that needs the process reaches CheckStartSurrogate. That call launches the executable
 * and waits on a named semaphore until it signals readiness. It then connects an
 * ObjectManagerServiceChannel, sends configuration and culture, and creates a ManagedObjectTable
 * and a periodic timer. Load methods turn references returned by the channel into local proxies
 * through the table, and calls coming back from the surrogate go to the table's local objects. The
 * timer closes the surrogate whenever the table is empty, and _shutdownSyncLock orders this with
 * loading and Dispose so that a later call starts a fresh process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Windows;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using RemoteProxies = Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;

namespace Cynorix.ClrExtension.Common.Proxy
{
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "The proxy use a thread to monitor the connection, so only one thread per proxy use the inner connection object. Since the proxy object is managed by Rainbow, only one of them per DTM can be used at the same time (see documentation)")]
	internal class SurrogateProcess : IGenericInvocation, IDisposable
	{
		private readonly string _surrogateProcessPath;
		private readonly string _interactionManagerConfiguration;
		private ManagedObjectTable _managedObjectTable;
		private ObjectManagerServiceChannel _surrogateManager;
		/// <summary>
		/// Named with the same id that goes on the surrogate's command line; Disconnect releases it
		/// once and then closes it.
		/// </summary>
		private Semaphore _shutdownSignal;
		private Timer _shutdownTimer;
		private readonly object _shutdownSyncLock = new object();
		/// <summary>
		/// Kept apart from the running process so that Connect can send it again after every
		/// restart.
		/// </summary>
		private CultureInfo _currentCulture;
		private readonly string _appDomainExtensionConfiguration;

		public SurrogateProcess(string surrogateProcessPath, string interactionManagerConfiguration,
			string appDomainExtensionConfiguration)
		{
			_surrogateProcessPath = surrogateProcessPath;
			_interactionManagerConfiguration = interactionManagerConfiguration;
			_currentCulture = Thread.CurrentThread.CurrentUICulture;
			_appDomainExtensionConfiguration = appDomainExtensionConfiguration;
		}

		public IDtm LoadDtm(DtmObjectLoadingInfo objectLoadingInfo)
		{
			// The shutdown timer must not close the surrogate before the loaded object is in the table.
			lock (_shutdownSyncLock)
			{
				CheckStartSurrogate();
				ObjectReference remoteInstanceReference = _surrogateManager.LoadDtm(objectLoadingInfo);
				// The cast throws InvalidCastException if the proxy returned for this reference
				// does not implement IDtm.
				return (IDtm)_managedObjectTable.GetOrAddRemoteObject(remoteInstanceReference);
			}
		}

		public IDtmInfoBuilder LoadDtmInfoBuilder(DtmObjectLoadingInfo objectLoadingInfo)
		{
			// The shutdown timer must not close the surrogate before the loaded object is in the table.
			lock (_shutdownSyncLock)
			{
				CheckStartSurrogate();
				ObjectReference remoteInfoBuilderRef = _surrogateManager.LoadDtmInfoBuilder(objectLoadingInfo);
				return (IDtmInfoBuilder)_managedObjectTable.GetOrAddRemoteObject(remoteInfoBuilderRef);
			}
		}

		public IDtmUiFunction LoadDtmUi(DtmObjectLoadingInfo objectLoadingInfo)
		{
			// The shutdown timer must not close the surrogate before the loaded object is in the table.
			lock (_shutdownSyncLock)
			{
				CheckStartSurrogate();
				ObjectReference remoteUiRef = _surrogateManager.LoadDtmUi(objectLoadingInfo);
				return (IDtmUiFunction)_managedObjectTable.GetOrAddRemoteObject(remoteUiRef);
			}
		}
		
		public IStaticFunction LoadStaticFunction(DtmObjectLoadingInfo objectLoadingInfo)
		{
			// The shutdown timer must not close the surrogate before the loaded object is in the table.
			lock (_shutdownSyncLock)
			{
				CheckStartSurrogate();
				ObjectReference remoteInstanceReference = _surrogateManager.LoadStaticFunction(objectLoadingInfo);
				return (IStaticFunction)_managedObjectTable.GetOrAddRemoteObject(remoteInstanceReference);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification = "Checked against null before")]
		public HostWindowReference CreateHostWindow(HostWindowConfiguration hostWindowConfiguration, HostWindowCloseRequest closeRequestHandler, IDtmUiFunction dtmUiFunction, IUiStatusFacade uiStatus)
		{
			// Only a remote proxy has an ObjectReference that can be sent to the surrogate.
			RemoteProxies.RemoteProxyBase remoteUiFunction = dtmUiFunction as RemoteProxies.RemoteProxyBase;
			if (remoteUiFunction == null)
			{
				throw new ArgumentException("The UI Function should be a Remote Proxy here.", "dtmUiFunction");
			}

			// This check runs before CheckStartSurrogate, so after an idle shutdown the call
			// throws InvalidOperationException instead of starting the process again.
			if (_surrogateManager == null)
			{
				throw new InvalidOperationException();
			}

			CheckStartSurrogate();

			// The status can be null in modal window mode
			ObjectReference remoteStatus = null;
			if (uiStatus != null)
			{
				RemoteProxies.RemoteProxyBase localProxy = uiStatus as RemoteProxies.RemoteProxyBase;
				// A status object already proxied from the surrogate is sent back as its
				// reference; a local one is registered so the surrogate can call into it.
				remoteStatus = localProxy != null ? localProxy.ObjectReference : _managedObjectTable.AddLocalObject(uiStatus);
			}

			// Calls the surrogate makes on this handler come back through
			// IGenericInvocation.InvokeMethod and reach it through the table.
			ObjectReference remoteCloseRequest = _managedObjectTable.AddLocalObject(closeRequestHandler);
			return _surrogateManager.CreateHostWindow(hostWindowConfiguration, remoteCloseRequest,
				remoteUiFunction.ObjectReference, remoteStatus);
		}

		public void ShowHostWindow(HostWindowReference hostWindowReference)
		{
			CheckStartSurrogate();
			IntPtr windowHandle = _surrogateManager.ShowHostWindow(hostWindowReference);

			if (windowHandle != IntPtr.Zero)
			{
				// WORKAROUND: Under Windows 7, when we create a modal window, the parent window is deactivated, even via a Win32 host window
				// Force bring the parent window to top, when the modal window stay within our surrogate process
				IntPtr lastParentHandle;
				// Climbs to the topmost ancestor: for a handle A with parent B and grandparent C,
				// the loop stops at C once GetParent(C) returns zero.
				do
				{
					lastParentHandle = NativeMethods.GetParent(windowHandle);
					if (lastParentHandle != IntPtr.Zero)
					{
						windowHandle = lastParentHandle;
					}
				}
				while (lastParentHandle != IntPtr.Zero);

				NativeMethods.BringWindowToTop(windowHandle);
			}
		}

		public void CloseDtmUserInterface(HostWindowReference hostWindowReference)
		{
			if (_surrogateManager == null)
			{
				throw new InvalidOperationException();
			}

			CheckStartSurrogate();

			_surrogateManager.CloseDtmUserInterface(hostWindowReference);
		}

		public void ChangeCulture(CultureInfo culture)
		{
			// Stored even while no process runs, because Connect sends _currentCulture to each new
			// surrogate.
			_currentCulture = culture;

			if (_surrogateManager != null)
			{
				_surrogateManager.ChangeCulture(culture);
			}
		}

		public IntPtr CreateClientWindow(ObjectReference dtmUiFunctionRef)
		{
			if (_surrogateManager == null)
			{
				throw new InvalidOperationException();
			}

			CheckStartSurrogate();

			return _surrogateManager.CreateClientWindow(dtmUiFunctionRef);
		}

		void IGenericInvocation.InvokeDispose(ObjectReference target)
		{
			// Calls from the surrogate address objects this side registered in the table.
			_managedObjectTable.LocalInvocation.InvokeDispose(target);
		}

		InvokeResult IGenericInvocation.InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
		{
			return _managedObjectTable.LocalInvocation.InvokeMethod(target, method, parameterCarriers);
		}

		public void Dispose()
		{
			lock (_shutdownSyncLock)
			{
				CloseSurrogate();
			}
		}

		private void Connect()
		{
			// The "D" format gives a hyphenated GUID; this one id names both semaphores and the
			// channel, which ties the two processes together.
			string id = Guid.NewGuid().ToString("D");

			_shutdownSignal = new Semaphore(0, 1, Transporters.IpcConstants.ShutdownSurrogateProcessPrefix + id);
			// Starts at count 0, so WaitOne blocks until the count under this name is released.
			using (Semaphore startWaiter = new Semaphore(0, 1, Transporters.IpcConstants.SurrogateProcessStartedPrefix + id))
			{
				string currentCultureName = Thread.CurrentThread.CurrentUICulture.Name;
				// An empty name means the invariant culture, so that culture's two-letter name is
				// sent in its place.
				if (string.IsNullOrEmpty(currentCultureName))
				{
					currentCultureName = CultureInfo.InvariantCulture.TwoLetterISOLanguageName;
				}

				string processDpiAwareness = GetDpiAwareness();

				// The command line has the form "<id> <culture> <dpi>", for example "<guid> de-DE
				// PerMonitorDpiAware".
				Process.Start(new ProcessStartInfo(_surrogateProcessPath, string.Format(
					CultureInfo.InvariantCulture,
					"{0} {1} {2}", id, currentCultureName, processDpiAwareness)));

				startWaiter.WaitOne();
				startWaiter.Close();
			}

			_surrogateManager = new ObjectManagerServiceChannel(id, this);
			_surrogateManager.Connect();

			// Initialize goes first, then the culture; loads only follow once Connect returns.
			_surrogateManager.Initialize(_interactionManagerConfiguration, _appDomainExtensionConfiguration);
			_surrogateManager.ChangeCulture(_currentCulture);
		}

		private void Disconnect()
		{
			if (_surrogateManager != null)
			{
				// Disconnect the communication
				_surrogateManager.Disconnect();

				// Unblock the surrogate waiter
				_shutdownSignal.Release();
				_shutdownSignal.Close();
				_shutdownSignal = null;

				// Dispose the link
				_surrogateManager.Dispose();
				// Clearing the channel makes the next CheckStartSurrogate start a fresh process.
				_surrogateManager = null;
			}
		}

		private void StartSurrogate()
		{
			Connect();
			_managedObjectTable = new ManagedObjectTable(_surrogateManager);
			// The first idle check comes 20000 ms after start, and later checks come every 10000
			// ms.
			_shutdownTimer = new Timer(ShutdownTimerCallback, null, 20000, 10000);
		}

		private void CloseSurrogate()
		{
			if (_managedObjectTable != null)
			{
				// The timer is stopped before the table is disposed; a callback already waiting on
				// the lock finds the table null and does nothing.
				_shutdownTimer.Change(Timeout.Infinite, Timeout.Infinite);
				_shutdownTimer.Dispose();
				_shutdownTimer = null;

				_managedObjectTable.Dispose();
				_managedObjectTable = null;
			}

			// Runs even when no table exists, and does nothing when no channel exists.
			Disconnect();
		}

		private void CheckStartSurrogate()
		{
			// Monitor locks are reentrant, so this nests safely inside the lock already held by
			// the load methods and by CreateHostWindow.
			lock (_shutdownSyncLock)
			{
				if (_surrogateManager == null)
				{
					StartSurrogate();
				}
			}
		}

		private void ShutdownTimerCallback(object state)
		{
			lock (_shutdownSyncLock)
			{
				// A table that still holds objects keeps the process alive until a later tick.
				if (_managedObjectTable != null && !_managedObjectTable.HasObjects)
				{
					CloseSurrogate();
				}
			}
		}

		private static string GetDpiAwareness()
		{
			Version windowsVersion = Environment.OSVersion.Version;

			// For Windows 7, IsProcessDPIAware returns true or false, not other values
			if (windowsVersion.Major == 6 && windowsVersion.Minor < 2)
			{
				if (NativeMethods.IsProcessDPIAware())
				{
					return "IsDpiAware";
				}

				return "NotDpiAware";
			}

			if ((windowsVersion.Major == 6 && windowsVersion.Minor >= 2) || (windowsVersion.Major > 6))
			{
				// Windows 8 and above, we may need GetProcessDpiAwareness
				NativeMethods.ProcessDpiAwareness processWindowsAwareInfo;
				if (!NativeMethods.SafeGetProcessDpiAwareness(out processWindowsAwareInfo))
				{
					// The function has not been found, fallback to 7 function
					if (NativeMethods.IsProcessDPIAware())
					{
						return "IsDpiAware";
					}

					return "NotDpiAware";
				}

				// An awareness value not listed here falls through to the final return.
				switch (processWindowsAwareInfo)
				{
					case NativeMethods.ProcessDpiAwareness.DpiUnaware:
						return "DpiUnaware";
					case NativeMethods.ProcessDpiAwareness.SystemDpiAware:
						return "SystemDpiAware";
					case NativeMethods.ProcessDpiAwareness.PerMonitorDpiAware:
						return "PerMonitorDpiAware";
				}
			}

			// Reached for major versions below 6 and for unlisted awareness values.
			return "NotDpiAware";
		}
	}
}
