/*
 * Forwards the Begin/Cancel/End execute pattern of ICommandFunction to a remote object, letting
 * the RemoteProxyBase async helpers produce and consume the IAsyncResult.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Functions;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CommandFunctionRemoteProxy : RemoteProxyBase, ICommandFunction
    {
        public CommandFunctionRemoteProxy(
            ObjectReference objectReference,
            IManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        IAsyncResult ICommandFunction.BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The generic arguments name the two payload types; progress, callback and asyncState
            // go to the helper separately.
            return InvokeBeginAsyncMethod<int, CynorixList<FunctionArgument>>("BeginExecute", functionId, parameters, progress, callback, asyncState);
        }

        void ICommandFunction.CancelExecute(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelExecute", asyncResult);
        }

        FunctionResult ICommandFunction.EndExecute(IAsyncResult asyncResult)
        {
            // Takes the IAsyncResult returned by BeginExecute; the outcome arrives as a
            // FunctionResult.
            return InvokeEndAsyncMethod<FunctionResult>("EndExecute", asyncResult);
        }
    }
}
