// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Frame
{
    using System;
    using System.Runtime.Serialization;
    using Cynorix.Communication;
    using Cynorix.Dtm;
    using Cynorix.Dtm.DataAccess;
    using Cynorix.Dtm.IO;
    using Cynorix.Dtm.Network;
    using Cynorix.Dtm.ProcessImage;
    using Cynorix.Frame.Ui;
    public enum TraceEventType
    {
        Error,
        Information
    }
    public enum SiblingFilter
    {
        All,
        SameChannel
    }
    [Serializable]
    public class Connection
    {
    }
    [Serializable]
    public class TopologyNode
    {
    }
    [Serializable]
    public class ParentTopologyNodes
    {
    }
    [Serializable]
    public class ChildTopologyNodes
    {
    }
    [Serializable]
    public class SiblingTopologyNodes
    {
    }
    [Serializable]
    public class ChangedTopologyNodes
    {
    }
    public interface IFrame
    {
        IFrameUi FrameUi { get; }
        ITopology Topology { get; }
        ITrace Trace { get; }
        IAuditTrail AuditTrail { get; }
        IProcessImageValidation ProcessImageValidation { get; }
        IPhysicalTopology PhysicalTopology { get; }
        Version CynorixVersion { get; }
    }
    public interface ITrace
    {
        void TraceEvent(TraceEventType eventType, string classification, string message, params ISerializable[] data);
        void TraceEvent(TraceEventType eventType, string classification, string message);
    }
    public interface IAuditTrail
    {
        void Notify(CynorixList<AuditTrail.AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification);
    }
    public interface ITopology
    {
        ParentTopologyNodes GetParentNodes();
        ChildTopologyNodes GetChildNodes(ChannelReference channelReference);
        SiblingTopologyNodes GetSiblingNodes(SiblingFilter filter);
        CynorixList<DtmInfo> GetDtmInfoList();
        IAsyncResult BeginGetSupportedTypes(DtmInfo dtmInfo, ProgressCallback progress, AsyncCallback callback, object asyncState);
        CynorixList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult);
        CynorixList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory);
        IAsyncResult BeginAddChild(TypeInfo dtmTypeInfo, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);
        Guid EndAddChild(IAsyncResult asyncResult);
        IAsyncResult BeginRepositionChild(Guid dtmSystemTagOfChildtoReposition, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);
        void EndRepositionChild(IAsyncResult asyncResult);
        IAsyncResult BeginRemoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, AsyncCallback callback, object asyncState);
        void EndRemoveChild(IAsyncResult asyncResult);
        IAsyncResult BeginMoveChild(Guid dtmSystemTag, ChannelReference sourceChannel, ChannelReference destinationChannel, Guid dtmSystemTagOfNewPredecessor, AsyncCallback callback, object asyncState);
        void EndMoveChild(IAsyncResult asyncResult);
        IAsyncResult BeginGetDtm(Guid dtmSystemTag, AsyncCallback callback, object asyncState);
        IDtmProxy EndGetDtm(IAsyncResult asyncResult);
    }
    public interface IPhysicalTopology
    {
        IAsyncResult BeginAddConnection(Connection newConnection, AsyncCallback callback, object asyncState);
        void EndAddConnection(IAsyncResult asyncResult);
        IAsyncResult BeginMoveConnection(Connection oldConnection, Connection newConnection, AsyncCallback callback, object asyncState);
        void EndMoveConnection(IAsyncResult asyncResult);
        IAsyncResult BeginRemoveConnection(Connection oldConnection, AsyncCallback callback, object asyncState);
        void EndRemoveConnection(IAsyncResult asyncResult);
        IAsyncResult BeginGetConnections(TopologyNode device, AsyncCallback callback, object asyncState);
        CynorixList<Connection> EndGetConnections(IAsyncResult asyncResult);
    }
    public interface IProcessImageValidation
    {
        IAsyncResult BeginValidateProcessImage(ProcessImageInfo processImageInfo, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelValidateProcessImage(IAsyncResult asyncResult);
        bool EndValidateProcessImage(IAsyncResult asyncResult);
    }
    public interface ICommunicationChannelProxy
    {
        ICommunication Communication { get; }
        ISubscription Subscription { get; }
        IScanning Scanning { get; }
        CynorixList<BusCategory> SupportedProtocols { get; }
    }
    public interface IDtmProxy : IDisposable
    {
        Guid DtmSystemTag { get; }
        string DtmSystemGuiLabel { get; }
        TypeInfo DtmType { get; }
        IInstanceData InstanceData { get; }
        IDeviceData DeviceData { get; }
        INetworkData NetworkData { get; }
        IProcessData ProcessData { get; }
        IHardwareInformation HardwareInformation { get; }
        IComparison Comparison { get; }
        IReporting Reporting { get; }
        IPorts Ports { get; }
        IDtmMessaging DtmMessaging { get; }
        IDtmProxyRoleAccess GetDtmProxyRoleAccess(Guid roleId);
    }
    public interface IDtmProxyRoleAccess : IDisposable
    {
        IDeviceData DeviceData { get; }
        IInstanceData InstanceData { get; }
        INetworkData NetworkData { get; }
        IProcessData ProcessData { get; }
        IComparison Comparison { get; }
        IReporting Reporting { get; }
    }
}
