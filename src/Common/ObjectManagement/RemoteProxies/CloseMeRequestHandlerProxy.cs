/*
 * Wraps a remote callback as a local CloseMeRequestHandler; each invocation goes to the remote
 * side as a parameterless void callback through InvokeCallbackVoid.
 */
using Cynorix.Dtm.Ui;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class CloseMeRequestHandlerProxy : CallbackProxyBase
	{		
		public CloseMeRequestHandlerProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
			: base(objectReference, managedObjectTable, remoteInvocation)
		{}

		public override System.Delegate CreateDelegate()
		{
			return new CloseMeRequestHandler(Callback);
		}

		private void Callback()
		{
			InvokeCallbackVoid();
		}
	}
}
