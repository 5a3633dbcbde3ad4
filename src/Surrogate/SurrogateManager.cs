/*
 * Runs in the surrogate process and serves the transporter requests that the frame sends.
 * HandleRequest hands each request type to the matching public method and wraps the result in that
 * type's response. The loading methods create the named type from an assembly file, register it in
 * the ManagedObjectTable and return an ObjectReference for the frame to call through. Later
 * InvokeMethod and Dispose requests resolve those references through the table's LocalInvocation.
 * Window requests go to a SurrogateWindows that is created on first use, and calls back to the
 * frame go out as synchronous requests through the explicit IGenericInvocation members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Cynorix.ClrExtension.Common;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Transporters;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Surrogate
{
    /// <summary>
    /// The surrogate's end of the pipe: answers the requests of the frame's ObjectManagerServiceChannel,
    /// keeps the loaded DTM objects in its ManagedObjectTable and calls the frame back through the same pipe.
    /// </summary>
    internal class SurrogateManager : TransporterServer, ISurrogateManager
    {
        private readonly ManagedObjectTable _managedObjectTable;
        private readonly object _windowsLock = new object();
        /// <summary>
        /// Null until the Windows getter first runs, and set back to null by Dispose; both of these
        /// happen under _windowsLock.
        /// </summary>
        private SurrogateWindows _windows;
        /// <summary>
        /// The last culture given to ChangeCulture. HandleRequest puts it on every handling thread,
        /// so it still applies when a later request runs on a different thread.
        /// </summary>
        private CultureInfo _uiCulture;

        public SurrogateManager()
        {
            // Hands the table this manager, whose explicit IGenericInvocation members send calls
            // to the frame as transporter requests.
            this._managedObjectTable = new ManagedObjectTable(this);
        }

        public string InteractionManagerConfiguration { get; private set; }

        public string AppDomainExtensionConfiguration { get; private set; }

        /// <summary>
        /// The UI thread and its windows, started with the first window request.
        /// </summary>
        private SurrogateWindows Windows
        {
            get
            {
                lock (this._windowsLock)
                {
                    // The lock keeps two concurrent window requests from each starting a UI
                    // thread.
                    return this._windows ?? (this._windows = new SurrogateWindows());
                }
            }
        }

        void IGenericInvocation.InvokeDispose(ObjectReference target)
        {
            this.ExecuteSynchroneousRequest<DisposeRequest, DisposeResponse>(new DisposeRequest { Target = target });
        }

        InvokeResult IGenericInvocation.InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            var request = new InvokeMethodRequest(target, method, parameterCarriers);
            // Waits for the frame's response and passes back its InvokeResult unchanged, so the
            // caller must check its Exception.
            return this.ExecuteSynchroneousRequest<InvokeMethodRequest, InvokeMethodResponse>(request).InvokeResult;
        }

        public void Initialize(string interactionManagerConfiguration, string appDomainConfiguration)
        {
            this.InteractionManagerConfiguration = interactionManagerConfiguration;
            this.AppDomainExtensionConfiguration = appDomainConfiguration;
        }

        public ObjectReference LoadDtm(DtmObjectLoadingInfo objectLoadingInfo)
        {
            // The cast throws when the created type does not implement IDtm, before anything is
            // registered.
            return this._managedObjectTable.AddLocalObject((IDtm)this.CreateObject(objectLoadingInfo));
        }

        /// <summary>
        /// Registers the UI function under the most specific kind it has, so that the frame gets the matching proxy.
        /// </summary>
        public ObjectReference LoadDtmUi(DtmObjectLoadingInfo objectLoadingInfo)
        {
            // For example, a function that implements both IDtmUiCommandFunction and
            // IDtmUiFunctionModal is registered as a command function, because that check comes
            // first.
            var uiFunction = (IDtmUiFunction)this.CreateObject(objectLoadingInfo);
            if (uiFunction is IDtmUiFunctionDualMode)
            {
                return this._managedObjectTable.AddLocalObject((IDtmUiFunctionDualMode)uiFunction);
            }

            if (uiFunction is IDtmUiCommandFunction)
            {
                return this._managedObjectTable.AddLocalObject((IDtmUiCommandFunction)uiFunction);
            }

            if (uiFunction is IDtmUiFunctionNonModal)
            {
                return this._managedObjectTable.AddLocalObject((IDtmUiFunctionNonModal)uiFunction);
            }

            if (uiFunction is IDtmUiFunctionModal)
            {
                return this._managedObjectTable.AddLocalObject((IDtmUiFunctionModal)uiFunction);
            }

            if (uiFunction is IDtmUiControlFunction)
            {
                return this._managedObjectTable.AddLocalObject((IDtmUiControlFunction)uiFunction);
            }

            // A function that matches none of the five kinds is still registered, as a plain
            // IDtmUiFunction.
            return this._managedObjectTable.AddLocalObject(uiFunction);
        }

        public ObjectReference LoadDtmInfoBuilder(DtmObjectLoadingInfo objectLoadingInfo)
        {
            return this._managedObjectTable.AddLocalObject((IDtmInfoBuilder)this.CreateObject(objectLoadingInfo));
        }

        public ObjectReference LoadStaticFunction(DtmObjectLoadingInfo objectLoadingInfo)
        {
            return this._managedObjectTable.AddLocalObject((IStaticFunction)this.CreateObject(objectLoadingInfo));
        }

        public HostWindowReference CreateHostWindow(HostWindowConfiguration hostWindowConfiguration, ObjectReference closeRequestHandler, ObjectReference dtmUiFunctionRef, ObjectReference uiStatusRef)
        {
            // Resolves the frame's reference to the object in this process, so the window can host
            // its control directly.
            var uiFunction = this._managedObjectTable.GetObject<IDtmUiControlFunction>(dtmUiFunctionRef);
            // The lambda captures closeRequestHandler, so when the user closes this window by
            // hand, the frame's delegate receives the window's reference.
            return this.Windows.CreateHostWindow(uiFunction, reference => this.RequestClose(closeRequestHandler, reference));
        }

        public IntPtr ShowHostWindow(HostWindowReference hostWindowReference)
        {
            return this.Windows.ShowHostWindow(hostWindowReference);
        }

        public IntPtr CreateClientWindow(ObjectReference dtmUiFunctionRef)
        {
            return this.Windows.CreateClientWindow(this._managedObjectTable.GetObject<IDtmUiControlFunction>(dtmUiFunctionRef));
        }

        public void CloseDtmUserInterface(HostWindowReference hostWindowReference)
        {
            this.Windows.CloseHostWindow(hostWindowReference);
        }

        public void ChangeCulture(CultureInfo culture)
        {
            this._uiCulture = culture;
            // Applies the culture to the calling thread at once, as well as storing it for later
            // requests.
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._managedObjectTable.Dispose();
                // Takes the same lock as the Windows getter, and the null check means the UI
                // thread is disposed at most once.
                lock (this._windowsLock)
                {
                    if (this._windows != null)
                    {
                        this._windows.Dispose();
                        this._windows = null;
                    }
                }
            }

            base.Dispose(disposing);
        }

        protected override TransporterResponse HandleRequest(TransporterRequest request)
        {
            // Runs before dispatch, so a culture set by an earlier ChangeCulture also covers the
            // load requests below unless they carry their own UiCulture.
            if (this._uiCulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = this._uiCulture;
            }

            // Each block below tests one concrete request type and returns its response; a type
            // that matches none of them reaches the NotSupportedException at the end.
            var invokeRequest = request as InvokeMethodRequest;
            if (invokeRequest != null)
            {
                // Uses the table's LocalInvocation rather than this manager's own
                // IGenericInvocation, which would send the call back out to the frame.
                var result = this._managedObjectTable.LocalInvocation.InvokeMethod(invokeRequest.Target, invokeRequest.Method, invokeRequest.ParameterCarriers);
                return new InvokeMethodResponse { InvokeResult = result };
            }

            var disposeRequest = request as DisposeRequest;
            if (disposeRequest != null)
            {
                this._managedObjectTable.LocalInvocation.InvokeDispose(disposeRequest.Target);
                return new DisposeResponse();
            }

            var initializeRequest = request as InitializeRequest;
            if (initializeRequest != null)
            {
                this.Initialize(initializeRequest.InteractionManagerConfiguration, initializeRequest.AppDomainExtensionConfiguration);
                return new InitializeResponse();
            }

            var changeCultureRequest = request as ChangeCultureRequest;
            if (changeCultureRequest != null)
            {
                // GetCultureInfo throws for an unknown name, so a bad name fails this request
                // before the stored culture changes.
                this.ChangeCulture(CultureInfo.GetCultureInfo(changeCultureRequest.CultureName));
                return new ChangeCultureResponse();
            }

            var loadDtmRequest = request as LoadDtmRequest;
            if (loadDtmRequest != null)
            {
                // Switches this thread's culture before the DTM is created, so its constructor
                // already runs under the requested culture.
                SetUiCulture(loadDtmRequest.UiCulture);
                var reference = this.LoadDtm(loadDtmRequest.LoadingInfo);
                // LoadDtm has filled DtmRootPath in this loading info if it was empty, so the
                // response returns the resolved path; for example, an assembly located at
                // D:\Dtms\A.dll gives D:\Dtms.
                return new LoadDtmResponse { DtmReference = reference, ResolvedDtmRootPath = loadDtmRequest.LoadingInfo.DtmRootPath };
            }

            var loadDtmUiRequest = request as LoadDtmUiRequest;
            if (loadDtmUiRequest != null)
            {
                SetUiCulture(loadDtmUiRequest.UiCulture);
                var reference = this.LoadDtmUi(loadDtmUiRequest.LoadingInfo);
                return new LoadDtmUiResponse { DtmUiReference = reference, ResolvedDtmRootPath = loadDtmUiRequest.LoadingInfo.DtmRootPath };
            }

            var loadInfoBuilderRequest = request as LoadDtmInfoBuilderRequest;
            if (loadInfoBuilderRequest != null)
            {
                // Unlike the DTM and UI loads, no UI culture is set here; the thread keeps
                // whatever culture HandleRequest applied.
                var reference = this.LoadDtmInfoBuilder(loadInfoBuilderRequest.LoadingInfo);
                return new LoadDtmInfoBuilderResponse { DtmInfoReference = reference, ResolvedDtmRootPath = loadInfoBuilderRequest.LoadingInfo.DtmRootPath };
            }

            var loadStaticFunctionRequest = request as LoadStaticFunctionRequest;
            if (loadStaticFunctionRequest != null)
            {
                var reference = this.LoadStaticFunction(loadStaticFunctionRequest.LoadingInfo);
                return new LoadStaticFunctionResponse { StaticFunctionReference = reference, ResolvedDtmRootPath = loadStaticFunctionRequest.LoadingInfo.DtmRootPath };
            }

            var createHostWindowRequest = request as CreateHostWindowRequest;
            if (createHostWindowRequest != null)
            {
                var reference = this.CreateHostWindow(createHostWindowRequest.WindowConfiguration, createHostWindowRequest.CloseRequestHandler, createHostWindowRequest.DtmUiFunction, createHostWindowRequest.UiStatus);
                return new CreateHostWindowResponse { WindowReference = reference };
            }

            var showHostWindowRequest = request as ShowHostWindowRequest;
            if (showHostWindowRequest != null)
            {
                // The handle is widened with ToInt64 because the response field is a long; the
                // frame has to turn it back into a handle.
                return new ShowHostWindowResponse { WindowHandle = this.ShowHostWindow(showHostWindowRequest.WindowReference).ToInt64() };
            }

            var createClientWindowRequest = request as CreateClientWindowRequest;
            if (createClientWindowRequest != null)
            {
                return new CreateClientWindowResponse { WindowHandle = this.CreateClientWindow(createClientWindowRequest.DtmUiFunction).ToInt64() };
            }

            var closeRequest = request as CloseDtmUserInterfaceRequest;
            if (closeRequest != null)
            {
                this.CloseDtmUserInterface(closeRequest.WindowReference);
                return new CloseDtmUserInterfaceResponse();
            }

            // Any request type that is not tested above throws here, with its type name in an
            // invariant-culture message.
            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "The surrogate does not serve {0}.", request.GetType().Name));
        }

        /// <summary>
        /// Calls the frame's HostWindowCloseRequest delegate.
        /// </summary>
        private void RequestClose(ObjectReference closeRequestHandler, HostWindowReference windowReference)
        {
            // Runs on the thread-pool thread that the window's FormClosing handler queues, so the
            // synchronous round trip to the frame does not hold the UI thread. This is a Callback
            // call with no method name and one parameter type, so it targets the delegate itself.
            // The window reference goes across by value, because ParameterCarrier.Create wraps the
            // serializable object itself.
            var method = new MethodReference(MethodType.Callback, null, new[] { typeof(HostWindowReference).AssemblyQualifiedName });
            ((IGenericInvocation)this).InvokeMethod(closeRequestHandler, method, new[] { ParameterCarrier.Create(windowReference) });
        }

        private static void SetUiCulture(string uiCulture)
        {
            // Null or empty leaves the thread's current culture unchanged.
            if (!string.IsNullOrEmpty(uiCulture))
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(uiCulture);
            }
        }

        /// <summary>
        /// Creates the object that the loading info names and resolves the DTM root path: the given one, else the assembly's folder.
        /// </summary>
        private object CreateObject(DtmObjectLoadingInfo objectLoadingInfo)
        {
            // LoadFrom loads by path, so the DTM assembly can sit outside the surrogate's folder;
            // TypeParser later resolves such assemblies by searching the assemblies already
            // loaded.
            var assembly = Assembly.LoadFrom(objectLoadingInfo.AssemblyPath);
            // With throwOnError set to true, an unknown type name throws instead of giving null,
            // and CreateInstance needs a public parameterless constructor.
            var instance = Activator.CreateInstance(assembly.GetType(objectLoadingInfo.TypeName, true));
            if (string.IsNullOrEmpty(objectLoadingInfo.DtmRootPath))
            {
                // Writes back into the caller's loading info, which is how HandleRequest puts the
                // resolved path into its response.
                objectLoadingInfo.DtmRootPath = Path.GetDirectoryName(assembly.Location);
            }

            return instance;
        }
    }
}
