using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Proxy to remote object of type <see cref="ISubscription"/>.
    /// </summary>
    internal class SubscriptionRemoteProxy : RemoteProxyBase, ISubscription
    {
        /// <summary>
        /// Constructor of <see cref="SubscriptionRemoteProxy"/> class.
        /// </summary>
        /// <param name="objectReference">
        /// Describes the remote object for which the proxy is to be constructed.
        /// </param>
        /// <param name="managedObjectTable">
        /// Object table which is responsible for lifetime management of the remote objects.
        /// </param>
        /// <param name="remoteInvocation">
        /// Which is responsible for delegating the method invocations to the remote object.
        /// </param>
        public SubscriptionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) 
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region ISubscription Members

        /// <see cref="ISubscription.BeginSubscriptionInitialization"/>
        System.IAsyncResult ISubscription.BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<Cynorix.Communication.SubscribeRequest>("BeginSubscriptionInitialization", request, progress, subscriptionCallback, callback, asyncState);
        }

        /// <see cref="ISubscription.EndSubscriptionInitialization"/>
        Cynorix.Communication.SubscribeResponse ISubscription.EndSubscriptionInitialization(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Cynorix.Communication.SubscribeResponse>("EndSubscriptionInitialization", asyncResult);
        }

        /// <see cref="ISubscription.BeginSubscriptionTermination"/>
        System.IAsyncResult ISubscription.BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<Cynorix.Communication.UnsubscribeRequest>("BeginSubscriptionTermination", request, progress, callback, asyncState);

        }

        /// <see cref="ISubscription.EndSubscriptionTermination"/>
        Cynorix.Communication.UnsubscribeResponse ISubscription.EndSubscriptionTermination(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Cynorix.Communication.UnsubscribeResponse>("EndSubscriptionTermination", asyncResult);
        }

        #endregion
    }
}
