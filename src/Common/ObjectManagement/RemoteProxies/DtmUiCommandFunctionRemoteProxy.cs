using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Functions;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The DtmUiCommandFunction Remote Proxy is the proxy for the IDtmUiCommandFunction interface located in the client process (CYNORIX 2.0 type side, user side, CynorixTest team side).
    /// It is used to receive all invocations of the IDtmUiCommandFunction interface to forward it to the CLR side (the server of the pipe).
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DtmUiCommandFunctionRemoteProxy : DtmUiFunctionRemoteProxy, IDtmUiCommandFunction
    {
        /// <summary>
        /// Adds only the command execution members. Init, close and trace level come from
        /// DtmUiFunctionRemoteProxy.
        /// </summary>
        public DtmUiCommandFunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(
            objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region Implementation of ICommandFunction

        /// <summary>
        /// Begin/End pair following the IAsyncResult pattern. The caller passes the result of this
        /// call to EndExecute or CancelExecute.
        /// </summary>
        IAsyncResult ICommandFunction.BeginExecute(
            int functionId,
            CynorixList<FunctionArgument> parameters,
            ProgressCallback progress,
            AsyncCallback callback,
            object asyncState)
        {
            // Arguments are forwarded positionally in declaration order, including the progress
            // and completion callbacks, so reordering parameters changes what the remote side
            // receives.
            return InvokeBeginAsyncMethod("BeginExecute", functionId, parameters, progress, callback, asyncState);
        }

        /// <summary>
        /// Takes the IAsyncResult returned by BeginExecute, not a function id.
        /// </summary>
        void ICommandFunction.CancelExecute(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelExecute", asyncResult);
        }

        /// <summary>
        /// Returns the FunctionResult of the execution started by the matching BeginExecute.
        /// </summary>
        FunctionResult ICommandFunction.EndExecute(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<FunctionResult>("EndExecute", asyncResult);
        }

        #endregion
    }
}
