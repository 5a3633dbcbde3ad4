/*
 * Stands in for a remote Frame.ITopology object. Every interface member is implemented explicitly,
 * so it can only be called through an ITopology reference. Each member passes its own name as a
 * string, with its arguments, to a helper inherited from RemoteProxyBase, and returns whatever
 * that helper returns. Plain queries use the synchronous helpers. Long operations come as
 * Begin/End pairs: the Begin call takes the callback and state object, and the End call takes the
 * IAsyncResult that Begin returned.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	using System;
    using System.Windows.Forms;
    using System.Runtime.Serialization;
    using Cynorix.Dtm;
    using Cynorix.Dtm.Ui;
    using Cynorix.Dtm.DataAccess;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

    internal class TopologyRemoteProxy : RemoteProxyBase, Frame.ITopology
    {
        public TopologyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        { }

        Frame.ParentTopologyNodes Frame.ITopology.GetParentNodes()
        {
            // With no arguments, the single type argument is the return type.
            return InvokeSynchroneousMethod<Frame.ParentTopologyNodes>("GetParentNodes");
        }

        Frame.ChildTopologyNodes Frame.ITopology.GetChildNodes(Communication.ChannelReference channelReference)
        {
            // The first type argument is the return type. The rest match the argument types in
            // order.
            return InvokeSynchroneousMethod<Frame.ChildTopologyNodes, Communication.ChannelReference>("GetChildNodes", channelReference);
        }

        Frame.SiblingTopologyNodes Frame.ITopology.GetSiblingNodes(Frame.SiblingFilter filter)
        {
            return InvokeSynchroneousMethod<Frame.SiblingTopologyNodes, Frame.SiblingFilter>("GetSiblingNodes", filter);
        }

        CynorixList<DtmInfo> Frame.ITopology.GetDtmInfoList()
        {
            return InvokeSynchroneousMethod<CynorixList<DtmInfo>>("GetDtmInfoList");
        }

        IAsyncResult Frame.ITopology.BeginGetSupportedTypes(DtmInfo dtmInfo, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The progress delegate goes to the helper before the callback and state. Here the
            // only type argument is the one for the data argument.
            return InvokeBeginAsyncMethod<DtmInfo>("BeginGetSupportedTypes", dtmInfo, progress, callback, asyncState);
        }

        CynorixList<TypeInfo> Frame.ITopology.EndGetSupportedTypes(IAsyncResult asyncResult)
        {
            // Takes the IAsyncResult from BeginGetSupportedTypes. The type argument gives the
            // result type.
            return InvokeEndAsyncMethod<CynorixList<TypeInfo>>("EndGetSupportedTypes", asyncResult);
        }

        CynorixList<DeviceIdentInfo> Frame.ITopology.GetDeviceIdentInfo(Guid typeId, BusCategory busCategory)
        {
            return InvokeSynchroneousMethod<CynorixList<DeviceIdentInfo>, Guid, BusCategory>("GetDeviceIdentInfo", typeId, busCategory);
        }

        IAsyncResult Frame.ITopology.BeginAddChild(TypeInfo dtmTypeInfo, Communication.ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            // The type arguments list the three data arguments in order. The callback and state
            // are passed after them without their own type arguments.
            return InvokeBeginAsyncMethod<TypeInfo, Communication.ChannelReference, Guid>("BeginAddChild", dtmTypeInfo, destinationChannel, dtmSystemTagOfNewPredecessor, callback, asyncState);
        }

        Guid Frame.ITopology.EndAddChild(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Guid>("EndAddChild", asyncResult);
        }

        IAsyncResult Frame.ITopology.BeginRepositionChild(Guid dtmSystemTagOfChildtoReposition, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<Guid, Guid>("BeginRepositionChild", dtmSystemTagOfChildtoReposition, dtmSystemTagOfNewPredecessor, callback, asyncState);
        }

        void Frame.ITopology.EndRepositionChild(IAsyncResult asyncResult)
        {
            // The void helper is used because this End call returns nothing.
            this.InvokeEndAsyncMethodVoid("EndRepositionChild", asyncResult);
        }

        IAsyncResult Frame.ITopology.BeginRemoveChild(Guid dtmSystemTag, Communication.ChannelReference sourceChannel, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<Guid, Communication.ChannelReference>("BeginRemoveChild", dtmSystemTag, sourceChannel, callback, asyncState);
        }

        void Frame.ITopology.EndRemoveChild(IAsyncResult asyncResult)
        {
            this.InvokeEndAsyncMethodVoid("EndRemoveChild", asyncResult);
        }

        IAsyncResult Frame.ITopology.BeginMoveChild(Guid dtmSystemTag, Communication.ChannelReference sourceChannel, Communication.ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState)
        {
            // The two ChannelReference arguments are the source and the destination, in that
            // order.
            return InvokeBeginAsyncMethod<Guid, Communication.ChannelReference, Communication.ChannelReference, Guid>("BeginMoveChild", dtmSystemTag, sourceChannel, destinationChannel, dtmSystemTagOfNewPredecessor, callback, asyncState);
        }

        void Frame.ITopology.EndMoveChild(IAsyncResult asyncResult)
        {
            this.InvokeEndAsyncMethodVoid("EndMoveChild", asyncResult);
        }

        IAsyncResult Frame.ITopology.BeginGetDtm(Guid dtmSystemTag, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<Guid>("BeginGetDtm", dtmSystemTag, callback, asyncState);
        }

        Frame.IDtmProxy Frame.ITopology.EndGetDtm(IAsyncResult asyncResult)
        {
            // The result type here is an interface, Frame.IDtmProxy.
            return InvokeEndAsyncMethod<Frame.IDtmProxy>("EndGetDtm", asyncResult);
        }
    }
}
