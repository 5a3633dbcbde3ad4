/*
 * Forwards each ISubTopology member to the remote object through the RemoteProxyBase helpers,
 * naming the remote member by a string. Each Begin method lists its data argument types as generic
 * parameters of InvokeBeginAsyncMethod and returns that call's IAsyncResult. The matching End
 * method passes the result to InvokeEndAsyncMethod with the return type, or to
 * InvokeEndAsyncMethodVoid. The operations come in validate/notify pairs for adding, repositioning
 * and removing a child, plus one address operation that reports progress. The class keeps no state
 * of its own, and the compiler never checks the string names against the interface.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Communication;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Proxy to remote object of type <see cref="ISubTopology"/>.
    /// </summary>
    internal class SubTopologyRemoteProxy : RemoteProxyBase, ISubTopology
    {
        /// <summary>
        /// Constructor of <see cref="SubTopologyRemoteProxy"/> class.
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
        public SubTopologyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) 
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region ISubTopology Members

        /// <see cref="ISubTopology.BeginValidateAddChild"/>
        System.IAsyncResult ISubTopology.BeginValidateAddChild(Cynorix.Dtm.TypeInfo typeInfo, System.Guid dtmSystemTag, System.Guid dtmSystemTagOfPredecessor, System.AsyncCallback callback, object asyncState)
        {
            // The generic list covers only the data arguments, in call order: TypeInfo, Guid,
            // Guid. The callback and asyncState follow it, and there is no progress argument here.
            return InvokeBeginAsyncMethod<Cynorix.Dtm.TypeInfo, System.Guid, System.Guid>("BeginValidateAddChild", typeInfo, dtmSystemTag, dtmSystemTagOfPredecessor, callback, asyncState);
        }
        /// <see cref="ISubTopology.EndValidateAddChild"/>
        bool ISubTopology.EndValidateAddChild(System.IAsyncResult asyncResult)
        {
            // The bool type argument must match the remote result type, because this method
            // returns the value unconverted.
            return InvokeEndAsyncMethod<bool>("EndValidateAddChild", asyncResult);
        }

        /// <see cref="ISubTopology.BeginValidateRepositionChild"/>
        System.IAsyncResult ISubTopology.BeginValidateRepositionChild(System.Guid dtmSystemTag, System.Guid dtmSystemTagOfPredecessor, System.AsyncCallback callback, object asyncState)
        {
            // Same as the add validation but without a TypeInfo, so only the two Guid types are
            // listed.
            return InvokeBeginAsyncMethod<System.Guid, System.Guid>("BeginValidateRepositionChild", dtmSystemTag, dtmSystemTagOfPredecessor, callback, asyncState);
        }

        /// <see cref="ISubTopology.EndValidateRepositionChild"/>
        bool ISubTopology.EndValidateRepositionChild(System.IAsyncResult asyncResult)
        {
            // Completes the reposition validation and returns its bool result.
            return InvokeEndAsyncMethod<bool>("EndValidateRepositionChild", asyncResult);
        }

        /// <see cref="ISubTopology.BeginChildAdded"/>
        System.IAsyncResult ISubTopology.BeginChildAdded(Cynorix.Dtm.TypeInfo typeInfo, System.Guid dtmSystemTag, System.Guid dtmSystemTagOfPredecessor,  System.AsyncCallback callback, object asyncState)
        {
            // Uses the same argument list as BeginValidateAddChild, with a different remote name
            // string.
            return InvokeBeginAsyncMethod<Cynorix.Dtm.TypeInfo, System.Guid, System.Guid>("BeginChildAdded", typeInfo, dtmSystemTag, dtmSystemTagOfPredecessor, callback, asyncState);
        }

        /// <see cref="ISubTopology.EndChildAdded"/>
        void ISubTopology.EndChildAdded(System.IAsyncResult asyncResult)
        {
            // Returns nothing, but it is still the call that completes the Begin/End pair for this
            // IAsyncResult.
            InvokeEndAsyncMethodVoid("EndChildAdded", asyncResult);
        }

        /// <see cref="ISubTopology.BeginChildRepositioned"/>
        System.IAsyncResult ISubTopology.BeginChildRepositioned(System.Guid dtmSystemTag, System.Guid dtmSystemTagOfPredecessor, System.AsyncCallback callback, object asyncState)
        {
            // Takes the two Guid arguments from the reposition validation, without a TypeInfo.
            return InvokeBeginAsyncMethod<System.Guid, System.Guid>("BeginChildRepositioned", dtmSystemTag, dtmSystemTagOfPredecessor, callback, asyncState);
        }

        /// <see cref="ISubTopology.EndChildRepositioned"/>
        void ISubTopology.EndChildRepositioned(System.IAsyncResult asyncResult)
        {
            // Void completion of the repositioning notice.
            InvokeEndAsyncMethodVoid("EndChildRepositioned", asyncResult);
        }

        /// <see cref="ISubTopology.BeginValidateRemoveChild"/>
        System.IAsyncResult ISubTopology.BeginValidateRemoveChild(System.Guid dtmSystemTag, System.AsyncCallback callback, object asyncState)
        {
            // A single Guid identifies the child, so there is one generic argument.
            return InvokeBeginAsyncMethod<System.Guid>("BeginValidateRemoveChild", dtmSystemTag, callback, asyncState);
        }

        /// <see cref="ISubTopology.EndValidateRemoveChild"/>
        bool ISubTopology.EndValidateRemoveChild(System.IAsyncResult asyncResult)
        {
            // Returns the bool result of the remove validation.
            return InvokeEndAsyncMethod<bool>("EndValidateRemoveChild", asyncResult);
        }

        /// <see cref="ISubTopology.BeginChildRemoved"/>
        System.IAsyncResult ISubTopology.BeginChildRemoved(System.Guid dtmSystemTag, System.AsyncCallback callback, object asyncState)
        {
            // Takes the same single Guid as BeginValidateRemoveChild.
            return InvokeBeginAsyncMethod<System.Guid>("BeginChildRemoved", dtmSystemTag, callback, asyncState);
        }

        /// <see cref="ISubTopology.EndChildRemoved"/>
        void ISubTopology.EndChildRemoved(System.IAsyncResult asyncResult)
        {
            // Void completion of the removal notice.
            InvokeEndAsyncMethodVoid("EndChildRemoved", asyncResult);
        }

        /// <see cref="ISubTopology.BeginSetChildrenAddresses"/>
        System.IAsyncResult ISubTopology.BeginSetChildrenAddresses(Cynorix.CynorixList<Cynorix.Communication.DeviceAddressInfo> addressList, SetDeviceAddressMethod setAddressMode, ProgressCallback progress, System.AsyncCallback callback, object asyncState)
        {
            // This is the only member here that forwards a progress callback. It sits after the
            // two data arguments and outside the generic list, like callback and asyncState.
            return InvokeBeginAsyncMethod<Cynorix.CynorixList<Cynorix.Communication.DeviceAddressInfo>, Cynorix.Communication.SetDeviceAddressMethod>("BeginSetChildrenAddresses", addressList, setAddressMode, progress, callback, asyncState);
        }

        /// <see cref="ISubTopology.EndSetChildrenAddresses"/>
        Cynorix.CynorixList<Cynorix.Communication.DeviceAddressInfo> ISubTopology.EndSetChildrenAddresses(System.IAsyncResult asyncResult)
        {
            // The returned list has the same element type as the addressList sent in.
            return InvokeEndAsyncMethod<Cynorix.CynorixList<Cynorix.Communication.DeviceAddressInfo>>("EndSetChildrenAddresses", asyncResult);
        }

        #endregion
    }
}
