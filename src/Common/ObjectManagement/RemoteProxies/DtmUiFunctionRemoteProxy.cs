using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;
using UserInfo = Cynorix.UserInfo;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The DtmUiFunction Remote Proxy is the proxy for the IDtmUiFunction interface located in the client process (CYNORIX 2.0 type side, user side, CynorixTest team side).
    /// It is used to receive all invocations of the IDtmUiFunction interface to forward it to the CLR side (the server of the pipe).
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DtmUiFunctionRemoteProxy : RootRemoteProxy, IDtmUiFunction
    {
        /// <summary>
        /// Derives from RootRemoteProxy rather than RemoteProxyBase, unlike the role access proxy.
        /// </summary>
        public DtmUiFunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(
            objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region Implementation of IDtmUiFunction

        string IDtmUiFunction.DtmSystemGuiLabel
        {
            get { return InvokePropertyGet<string>("DtmSystemGuiLabel"); }
            // ReSharper disable once UnusedMember.Local
            set { InvokePropertySet("DtmSystemGuiLabel", value); }
        }

        /// <summary>
        /// Both get and set are separate remote calls. Reading back right after a set performs
        /// another round trip.
        /// </summary>
        TraceEventType IDtmUiFunction.TraceLevel
        {
            get { return InvokePropertyGet<TraceEventType>("TraceLevel"); }
            set { InvokePropertySet("TraceLevel", value); }
        }

        /// <summary>
        /// Thirteen arguments, including three delegates and the IFrame and IDtmUiMessaging
        /// references, are forwarded as they are.
        /// </summary>
        IAsyncResult IDtmUiFunction.BeginInit(
            string dtmRootPath,
            int functionId,
            string initData,
            TypeInfo dtmTypeInfo,
            IDtmUiMessaging dtmUiMessaging,
            UserInfo userInfo,
            IFrame frame,
            CloseMeRequestHandler closeMeRequestCallback,
            Guid invokeId,
            bool showIdentificationArea,
            ProgressCallback progress,
            AsyncCallback callback,
            object asyncState)
        {
            // The argument order must match the interface signature exactly, because the values
            // are passed positionally under the name "BeginInit".
            return InvokeBeginAsyncMethod("BeginInit", dtmRootPath, functionId, initData, dtmTypeInfo, dtmUiMessaging, userInfo, frame, closeMeRequestCallback, invokeId, showIdentificationArea, progress, callback, asyncState);
        }

        /// <summary>
        /// Must receive the IAsyncResult from BeginInit. It returns nothing, unlike EndClose.
        /// </summary>
        void IDtmUiFunction.EndInit(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndInit", asyncResult);
        }

        IAsyncResult IDtmUiFunction.BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginClose", progress, callback, asyncState);
        }

        /// <summary>
        /// Completes the close started by BeginClose and returns its FunctionResult.
        /// </summary>
        FunctionResult IDtmUiFunction.EndClose(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<FunctionResult>("EndClose", asyncResult);
        }

        #endregion
    }
}
