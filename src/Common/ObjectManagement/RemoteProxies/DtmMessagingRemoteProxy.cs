/*
 * Relays DTM messaging to a remote object: the private message types are read as a remote
 * property, and a list of request messages is sent through a Begin/Cancel/End sequence. Both its
 * progress callback and its final result carry lists of response messages. Callers start with
 * BeginSendMessages, may cancel with the returned IAsyncResult, and collect the responses by
 * passing that result to EndSendMessages.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmMessagingRemoteProxy : RemoteProxyBase, IDtmMessaging
    {
        public DtmMessagingRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        DtmMessageTypes IDtmMessaging.PrivateMessageTypes
        {
            get
            {
                // Read remotely on each access; no value is kept here.
                return InvokePropertyGet<DtmMessageTypes>("PrivateMessageTypes");
            }
        }

        IAsyncResult IDtmMessaging.BeginSendMessages(CynorixList<DtmRequestMessage> requests, ProgressCallback<CynorixList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<CynorixList<DtmResponseMessage>, CynorixList<DtmRequestMessage>>("BeginSendMessages", requests, progress, callback, asyncState);
        }

        void IDtmMessaging.CancelSendMessages(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelSendMessages", asyncResult);
        }

        CynorixList<DtmResponseMessage> IDtmMessaging.EndSendMessages(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<CynorixList<DtmResponseMessage>>("EndSendMessages", asyncResult);
        }
    }
}
