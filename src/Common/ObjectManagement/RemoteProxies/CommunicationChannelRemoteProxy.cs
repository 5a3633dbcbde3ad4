/*
 * Read-only proxy for a remote ICommunicationChannel: each of its five properties is a remote
 * property read by name through InvokePropertyGet, and the proxy keeps no state of its own.
 */
using Cynorix.Communication;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CommunicationChannelRemoteProxy : RemoteProxyBase, ICommunicationChannel
    {
        public CommunicationChannelRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        #region ICommunicationChannel Members

        ICommunication ICommunicationChannel.Communication
        {
            // The names passed to InvokePropertyGet must match the remote property names exactly.
            get { return InvokePropertyGet<ICommunication>("Communication"); }
        }

        ISubscription ICommunicationChannel.Subscription
        {
            get { return InvokePropertyGet<ISubscription>("Subscription"); }
        }

        IScanning ICommunicationChannel.Scanning
        {
            get { return InvokePropertyGet<IScanning>("Scanning"); }
        }

        ISubTopology ICommunicationChannel.SubTopology
        {
            // SubTopology is the member this interface adds over ICommunicationChannelProxy, whose
            // proxy otherwise reads the same properties.
            get { return InvokePropertyGet<ISubTopology>("SubTopology"); }
        }

        Cynorix.CynorixList<Cynorix.BusCategory> ICommunicationChannel.SupportedProtocols
        {
            get { return InvokePropertyGet<Cynorix.CynorixList<Cynorix.BusCategory>>("SupportedProtocols"); }
        }

        #endregion
    }
}
