/*
 * Forwards child DTM change notifications to a remote IChildDtmEvents implementation; each
 * interface method becomes a synchronous void call named after it, with the child's system tag
 * first and any protocol id and changed-item list after it. The proxy holds no events or state of
 * its own, so it overrides neither RaiseEvent nor EventsIsRegisted.
 */
using Cynorix.Dtm;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ChildDtmEventsRemoteProxy : RemoteProxyBase, IChildDtmEvents
    {
        public ChildDtmEventsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        #region IChildDtmEvents Members

        void IChildDtmEvents.AddressInfoChanged(System.Guid childDtmSystemTag, System.Guid protocolId)
        {
            // The string must equal the remote method name, and argument order must match the
            // remote signature, since values are passed positionally.
            InvokeSynchroneousMethodVoid("AddressInfoChanged", childDtmSystemTag, protocolId);
        }

        void IChildDtmEvents.NetworkDataInfoChanged(System.Guid childDtmSystemTag, System.Guid protocolId, CynorixList<IdReference> changedNetworkDataItems)
        {
            // Network and process data changes carry a protocol id as well; the three instance and
            // device data calls below send only the tag and list.
            InvokeSynchroneousMethodVoid("NetworkDataInfoChanged", childDtmSystemTag, protocolId, changedNetworkDataItems);
        }

        void IChildDtmEvents.ProcessDataInfoChanged(System.Guid childDtmSystemTag, System.Guid protocolId, CynorixList<IdReference> changedIOSignalInfos)
        {
            InvokeSynchroneousMethodVoid("ProcessDataInfoChanged", childDtmSystemTag, protocolId, changedIOSignalInfos);
        }

        void IChildDtmEvents.InstanceDataInfoChanged(System.Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData)
        {
            InvokeSynchroneousMethodVoid("InstanceDataInfoChanged", childDtmSystemTag, changedAccessbileData);
        }

        void IChildDtmEvents.InstanceDataValueChanged(System.Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData)
        {
            InvokeSynchroneousMethodVoid("InstanceDataValueChanged", childDtmSystemTag, changedAccessbileData);
        }

        void IChildDtmEvents.DeviceDataInfoChanged(System.Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData)
        {
            InvokeSynchroneousMethodVoid("DeviceDataInfoChanged", childDtmSystemTag, changedAccessbileData);
        }

        void IChildDtmEvents.GeneralChildDataChanged(System.Guid childDtmSystemTag)
        {
            // Only the system tag is sent; there is no item list.
            InvokeSynchroneousMethodVoid("GeneralChildDataChanged", childDtmSystemTag);
        }

        #endregion
    }
}
