/*
 * Turns a remote callback into a local AbortCallback: CreateDelegate binds the private Callback,
 * and each invocation forwards its AbortMessage to the remote side through InvokeCallbackVoid.
 */
using Cynorix.Communication;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class AbortCallbackProxy : CallbackProxyBase
    {
        public AbortCallbackProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        public override System.Delegate CreateDelegate()
        {
            // Returns a new delegate on each call, each bound to this proxy instance.
            return new AbortCallback(Callback);
        }

        private void Callback(AbortMessage abortMessage)
        {
            InvokeCallbackVoid(abortMessage);
        }
    }
}
