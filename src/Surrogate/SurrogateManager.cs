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
        private CultureInfo _uiCulture;

        public SurrogateManager()
        {
            this._managedObjectTable = new ManagedObjectTable(this);
        }

        public string InteractionManagerConfiguration { get; private set; }

        public string AppDomainExtensionConfiguration { get; private set; }

        void IGenericInvocation.InvokeDispose(ObjectReference target)
        {
            this.ExecuteSynchroneousRequest<DisposeRequest, DisposeResponse>(new DisposeRequest { Target = target });
        }

        InvokeResult IGenericInvocation.InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            var request = new InvokeMethodRequest(target, method, parameterCarriers);
            return this.ExecuteSynchroneousRequest<InvokeMethodRequest, InvokeMethodResponse>(request).InvokeResult;
        }

        public void Initialize(string interactionManagerConfiguration, string appDomainConfiguration)
        {
            this.InteractionManagerConfiguration = interactionManagerConfiguration;
            this.AppDomainExtensionConfiguration = appDomainConfiguration;
        }

        public ObjectReference LoadDtm(DtmObjectLoadingInfo objectLoadingInfo)
        {
            return this._managedObjectTable.AddLocalObject((IDtm)this.CreateObject(objectLoadingInfo));
        }

        public ObjectReference LoadDtmUi(DtmObjectLoadingInfo objectLoadingInfo)
        {
            return this._managedObjectTable.AddLocalObject((IDtmUiFunction)this.CreateObject(objectLoadingInfo));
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
            throw new NotSupportedException();
        }

        public IntPtr ShowHostWindow(HostWindowReference hostWindowReference)
        {
            throw new NotSupportedException();
        }

        public IntPtr CreateClientWindow(ObjectReference dtmUiFunctionRef)
        {
            throw new NotSupportedException();
        }

        public void CloseDtmUserInterface(HostWindowReference hostWindowReference)
        {
            throw new NotSupportedException();
        }

        public void ChangeCulture(CultureInfo culture)
        {
            this._uiCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._managedObjectTable.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override TransporterResponse HandleRequest(TransporterRequest request)
        {
            if (this._uiCulture != null)
            {
                Thread.CurrentThread.CurrentUICulture = this._uiCulture;
            }

            var invokeRequest = request as InvokeMethodRequest;
            if (invokeRequest != null)
            {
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
                this.ChangeCulture(CultureInfo.GetCultureInfo(changeCultureRequest.CultureName));
                return new ChangeCultureResponse();
            }

            var loadDtmRequest = request as LoadDtmRequest;
            if (loadDtmRequest != null)
            {
                SetUiCulture(loadDtmRequest.UiCulture);
                var reference = this.LoadDtm(loadDtmRequest.LoadingInfo);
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
                var reference = this.LoadDtmInfoBuilder(loadInfoBuilderRequest.LoadingInfo);
                return new LoadDtmInfoBuilderResponse { DtmInfoReference = reference, ResolvedDtmRootPath = loadInfoBuilderRequest.LoadingInfo.DtmRootPath };
            }

            var loadStaticFunctionRequest = request as LoadStaticFunctionRequest;
            if (loadStaticFunctionRequest != null)
            {
                var reference = this.LoadStaticFunction(loadStaticFunctionRequest.LoadingInfo);
                return new LoadStaticFunctionResponse { StaticFunctionReference = reference, ResolvedDtmRootPath = loadStaticFunctionRequest.LoadingInfo.DtmRootPath };
            }

            throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "The surrogate does not serve {0}.", request.GetType().Name));
        }

        private static void SetUiCulture(string uiCulture)
        {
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
            var assembly = Assembly.LoadFrom(objectLoadingInfo.AssemblyPath);
            var instance = Activator.CreateInstance(assembly.GetType(objectLoadingInfo.TypeName, true));
            if (string.IsNullOrEmpty(objectLoadingInfo.DtmRootPath))
            {
                objectLoadingInfo.DtmRootPath = Path.GetDirectoryName(assembly.Location);
            }

            return instance;
        }
    }
}
