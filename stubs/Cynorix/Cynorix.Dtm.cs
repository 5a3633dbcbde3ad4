// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm
{
    using System;
    using System.Drawing;
    using Cynorix.Dtm.AccessControl;
    using Cynorix.Dtm.Channels;
    using Cynorix.Dtm.Comparison;
    using Cynorix.Dtm.DataAccess;
    using Cynorix.Dtm.Functions;
    using Cynorix.Dtm.IO;
    using Cynorix.Dtm.Network;
    using Cynorix.Dtm.ProcessImage;
    using Cynorix.Dtm.Reporting;
    using Cynorix.Frame;
    using Cynorix.Frame.Storage;
    public delegate void ActiveTypeChangedEventHandler(TypeInfo activeType);
    public delegate void OnlineStateChangedEventHandler(OnlineState onlineState);
    public delegate void DeviceTypeCheckFinishedEventHandler(bool deviceTypeMatches);
    public delegate void CommunicationInProgressChangedEventHandler(bool communicationInProgress);
    public delegate void DeviceStatusChangedEventHandler(DeviceStatus deviceStatus);
    public delegate void DtmUiEventOccuredEventHandler(DtmResponseMessage eventMessage);
    public enum OnlineState
    {
        Offline,
        Online
    }
    public enum ConnectMode
    {
        Normal,
        Exclusive
    }
    [Flags]
    public enum SupportedTransfer
    {
        Read = 1,
        Write = 2
    }
    [Serializable]
    public class DtmInfo
    {
        public string Name { get; set; }
        public string Culture { get; set; }
    }
    [Serializable]
    public class TypeInfo
    {
    }
    [Serializable]
    public class DeviceIdentInfo
    {
    }
    [Serializable]
    public class DeviceScanInfo
    {
    }
    [Serializable]
    public class DeviceStatus
    {
    }
    [Serializable]
    public class DtmMessageTypes
    {
    }
    [Serializable]
    public class DtmRequestMessage
    {
        public string Text { get; set; }
    }
    [Serializable]
    public class DtmResponseMessage
    {
        public string Text { get; set; }
    }
    public interface IDtm
    {
        event ActiveTypeChangedEventHandler ActiveTypeChanged;
        event OnlineStateChangedEventHandler OnlineStateChanged;
        event DeviceTypeCheckFinishedEventHandler DeviceTypeCheckFinished;
        event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged;
        IDtmInformation DtmInformation { get; }
        IDtmUiMessaging DtmUiMessaging { get; }
        IHardwareInformation HardwareInformation { get; }
        IOnlineOperation OnlineOperations { get; }
        IChannels Channels { get; }
        IDeviceData DeviceData { get; }
        IInstanceData InstanceData { get; }
        IFunction Functions { get; }
        ICommandFunction CommandFunction { get; }
        INetworkData NetworkData { get; }
        IProcessData ProcessData { get; }
        IProcessImage ProcessImage { get; }
        IChildDtmEvents ChildDtmEvents { get; }
        IComparison Comparison { get; }
        IReporting Reporting { get; }
        INetworkInfoValidation NetworkInfoValidation { get; }
        IPorts Ports { get; }
        IDtmMessaging DtmMessaging { get; }
        IInstanceCustomConfiguration InstanceCustomConfiguration { get; }
        IDeviceCustomConfiguration DeviceCustomConfiguration { get; }
        Version CynorixVersion { get; }
        Guid DtmSystemTag { get; }
        string DtmSystemGuiLabel { get; set; }
        TypeInfo ActiveType { get; }
        TraceEventType TraceLevel { get; set; }
        void Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame);
        void InitData(Guid typeId, IDataset dataset);
        void LoadData(IDataset dataset, bool isCloned, CynorixList<ChangedTopologyNodes> newChildTopology);
        void LoadData(Guid newTypeId, IDataset dataset);
        IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndConfiguration(IAsyncResult asyncResult);
        void Run();
        void EnableCommunication(ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode);
        void DisableCommunication();
        IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndStopCommunication(IAsyncResult asyncResult);
        IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndRelease(IAsyncResult asyncResult);
        IDtmRoleAccess GetDtmRoleAccess(Guid roleId);
    }
    public interface IDtmRoleAccess : IDisposable
    {
        IDeviceData DeviceData { get; }
        IInstanceData InstanceData { get; }
        IFunction Functions { get; }
        ICommandFunction CommandFunction { get; }
        INetworkData NetworkData { get; }
        IProcessData ProcessData { get; }
        IComparison Comparison { get; }
        IReporting Reporting { get; }
    }
    public interface IDtmInformation
    {
        DtmInfo GetDtmInfo();
        IAsyncResult BeginGetSupportedTypes(ProgressCallback progress, AsyncCallback callback, object asyncState);
        CynorixList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult);
        CynorixList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory);
        Icon GetCynorixIcon(string id);
        Bitmap GetCynorixBitmap(string id);
    }
    public interface IDtmInfoBuilder : IDtmInformation, IDisposable
    {
        IStaticFunctionInformation StaticFunctions { get; }
        void Init(string dtmRootPath, string dtmInitData, ITrace trace);
    }
    public interface IDtmMessaging
    {
        DtmMessageTypes PrivateMessageTypes { get; }
        IAsyncResult BeginSendMessages(CynorixList<DtmRequestMessage> requests, ProgressCallback<CynorixList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState);
        void CancelSendMessages(IAsyncResult asyncResult);
        CynorixList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult);
    }
    public interface IDtmUiMessaging
    {
        event TransactionStartedEventHandler TransactionStarted;
        event TransactionCommittedEventHandler TransactionCommitted;
        event TransactionClosedEventHandler TransactionClosed;
        event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;
        DtmMessageTypes UiMessageTypes { get; }
        IAsyncResult BeginSendMessages(CynorixList<DtmRequestMessage> requests, ProgressCallback<CynorixList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState);
        void CancelSendMessages(IAsyncResult asyncResult);
        CynorixList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult);
    }
    public interface IChildDtmEvents
    {
        void AddressInfoChanged(Guid childDtmSystemTag, Guid protocolId);
        void NetworkDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, CynorixList<IdReference> changedNetworkDataItems);
        void ProcessDataInfoChanged(Guid childDtmSystemTag, Guid protocolId, CynorixList<IdReference> changedIOSignalInfos);
        void InstanceDataInfoChanged(Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData);
        void InstanceDataValueChanged(Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData);
        void DeviceDataInfoChanged(Guid childDtmSystemTag, CynorixList<IdReference> changedAccessbileData);
        void GeneralChildDataChanged(Guid childDtmSystemTag);
    }
    public interface IComparison
    {
        IAsyncResult BeginInstanceDataCompare(IDataset datasetToCompare, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelInstanceDataCompare(IAsyncResult asyncResult);
        ComparisonResult EndInstanceDataCompare(IAsyncResult asyncResult);
        IAsyncResult BeginDeviceDataCompare(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelDeviceDataCompare(IAsyncResult asyncResult);
        ComparisonResult EndDeviceDataCompare(IAsyncResult asyncResult);
    }
    public interface IHardwareInformation
    {
        IAsyncResult BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelHardwareScan(IAsyncResult asyncResult);
        DeviceScanInfo EndHardwareScan(IAsyncResult asyncResult);
    }
    public interface INetworkInfoValidation
    {
        IAsyncResult BeginValidateNetworkInfo(NetworkDataInfo networkInfo, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelValidateNetworkInfo(IAsyncResult asyncResult);
        bool EndValidateNetworkInfo(IAsyncResult asyncResult);
    }
    public interface IOnlineOperation
    {
        event DeviceStatusChangedEventHandler DeviceStatusChanged;
        SupportedTransfer SupportedTransfers { get; }
        IAsyncResult BeginReadDataFromDevice(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelReadDataFromDevice(IAsyncResult asyncResult);
        void EndReadDataFromDevice(IAsyncResult asyncResult);
        IAsyncResult BeginWriteDataToDevice(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelWriteDataToDevice(IAsyncResult asyncResult);
        void EndWriteDataToDevice(IAsyncResult asyncResult);
        IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback, object asyncState);
        DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult);
    }
    public interface IReporting
    {
        ReportInfo Reports { get; }
        IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelGenerateReport(IAsyncResult asyncResult);
        string EndGenerateReport(IAsyncResult asyncResult);
    }
}
