using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Callback proxy for the <see cref="SubscriptionCallback"/> delegate.
    /// </summary>
    internal class SubscriptionCallbackProxy : CallbackProxyBase
    {
        /// <summary>
        /// Constructor of <see cref="SubscriptionCallbackProxy"/> class.
        /// </summary>
        /// <param name="objectReference">
        /// Can be used to get information about the reference to a remote object
        /// e.g. is the remote object a delegate or a interface instance.
        /// </param>
        /// <param name="managedObjectTable">
        /// Represents a table to manage object references. 
        /// Objects receives an unique object id when remoting to the client.
        /// </param>
        /// <param name="remoteInvocation">
        /// Interface to invoke remote methods e.g. if we raise SubscriptionCallback 
        /// the proxy transmits the request via remoteInvocation to the client.
        /// </param>
        public SubscriptionCallbackProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <see cref="CallbackProxyBase.CreateDelegate"/>
        public override System.Delegate CreateDelegate()
        {
            return new SubscriptionCallback(Callback);
        }

        /// <summary>
        /// Invokes the call back method on the remote client object.
        /// </summary>
        /// <param name="transactionResponse">
        /// List of transaction response information objects.
        /// </param>
        private void Callback(Cynorix.Communication.TransactionResponse transactionResponse)
        {
            InvokeCallbackVoid<Cynorix.Communication.TransactionResponse>(transactionResponse);
        }
    }
}
