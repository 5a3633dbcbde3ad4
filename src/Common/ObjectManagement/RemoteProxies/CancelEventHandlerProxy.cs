/*
 * Wraps a remote callback as a local CancelEventHandler: each parameterless invocation is sent
 * with no arguments, and the bool the remote side returns becomes the handler's result via
 * InvokeCallback<bool>.
 */
using Cynorix.Frame.Ui;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CancelEventHandlerProxy : CallbackProxyBase
    {
        public CancelEventHandlerProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        public override System.Delegate CreateDelegate()
        {
            return new CancelEventHandler(Callback);
        }

        private bool Callback()
        {
           return InvokeCallback<bool>();
        }
    }
}
