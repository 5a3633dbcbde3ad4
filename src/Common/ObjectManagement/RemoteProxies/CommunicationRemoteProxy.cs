/*
 * Proxy for a remote ICommunication that maps connect, communication request and disconnect onto
 * the RemoteProxyBase async helpers. Each Begin call names the remote method and its payload types
 * and gets back an IAsyncResult; the matching End call turns it into the typed response. Connect
 * and communication requests also forward a Cancel call, while disconnect has none.
 */
using System;
using Cynorix.Communication;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CommunicationRemoteProxy : RemoteProxyBase, ICommunication
    {
        public CommunicationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        #region ICommunication Members

        IAsyncResult ICommunication.BeginConnect(ConnectRequest request, AbortCallback abortCallback, Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The AbortCallback delegate is sent as a second payload argument beside the request,
            // not as one of the helper's own progress or completion parameters.
            return InvokeBeginAsyncMethod<ConnectRequest, AbortCallback>("BeginConnect", request, abortCallback, progress, callback, asyncState);
        }

        void ICommunication.CancelConnect(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelConnect", asyncResult);
        }

        ConnectResponse ICommunication.EndConnect(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<ConnectResponse>("EndConnect", asyncResult);
        }

        IAsyncResult ICommunication.BeginCommunicationRequest(CynorixList<TransactionRequest> request, Guid communicationReference, Cynorix.ProgressCallback<CynorixList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
        {
            // Here the type list starts with CynorixList<TransactionResponse>, the payload type of
            // the generic progress callback, before the two argument types.
            return InvokeBeginAsyncMethod<CynorixList<TransactionResponse>, CynorixList<TransactionRequest>, Guid>("BeginCommunicationRequest", request, communicationReference, progress, callback, asyncState);
        }

        void ICommunication.CancelCommunicationRequest(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelCommunicationRequest", asyncResult);
        }

        CynorixList<TransactionResponse> ICommunication.EndCommunicationRequest(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<CynorixList<TransactionResponse>>("EndCommunicationRequest", asyncResult);
        }

        IAsyncResult ICommunication.BeginDisconnect(DisconnectRequest request, Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Disconnect takes one payload argument and offers no cancel method.
            return InvokeBeginAsyncMethod<DisconnectRequest>("BeginDisconnect", request, progress, callback, asyncState);
        }

        DisconnectResponse ICommunication.EndDisconnect(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<DisconnectResponse>("EndDisconnect", asyncResult);
        }

        #endregion
    }
}
