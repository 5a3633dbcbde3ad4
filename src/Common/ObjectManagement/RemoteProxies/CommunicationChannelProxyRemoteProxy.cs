/*
 * Read-only proxy for a remote ICommunicationChannelProxy: it keeps no fields, and each property
 * getter asks the remote object for the same-named property through InvokePropertyGet.
 */
using Cynorix.Communication;
using Cynorix.Frame;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class CommunicationChannelProxyRemoteProxy : RemoteProxyBase, ICommunicationChannelProxy
    {
        public CommunicationChannelProxyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        #region ICommunicationChannelProxy Members

        ICommunication ICommunicationChannelProxy.Communication
        {
            // The result is typed as the ICommunication interface; the object behind it comes from
            // the base helper.
            get { return InvokePropertyGet<ICommunication>("Communication"); }
        }

        ISubscription ICommunicationChannelProxy.Subscription
        {
            get { return InvokePropertyGet<ISubscription>("Subscription"); }
        }

        IScanning ICommunicationChannelProxy.Scanning
        {
            get { return InvokePropertyGet<IScanning>("Scanning"); }
        }

        Cynorix.CynorixList<Cynorix.BusCategory> ICommunicationChannelProxy.SupportedProtocols
        {
            // Unlike ICommunicationChannel, this interface exposes no SubTopology.
            get { return InvokePropertyGet<Cynorix.CynorixList<Cynorix.BusCategory>>("SupportedProtocols"); }
        }

        #endregion
    }
}
