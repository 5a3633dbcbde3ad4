// Stand-in for a vendor's device driver (DTM): a device whose parameters live in the frame's dataset.
using System;
using System.Collections.Generic;
using System.Text;
using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.AccessControl;
using Cynorix.Dtm.Channels;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.IO;
using Cynorix.Dtm.Network;
using Cynorix.Dtm.ProcessImage;
using Cynorix.Frame;
using Cynorix.Frame.Storage;

namespace SampleVendor.Dtm
{
    public class SampleDtm : IDtm, IDtmMessaging, IDisposable
    {
        private readonly Dictionary<string, byte[]> _parameters = new Dictionary<string, byte[]>();
        private IFrame _frame;

        public event ActiveTypeChangedEventHandler ActiveTypeChanged;

        public event OnlineStateChangedEventHandler OnlineStateChanged;

        public event DeviceTypeCheckFinishedEventHandler DeviceTypeCheckFinished;

        public event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged;

        public IDtmInformation DtmInformation
        {
            get { return new SampleDtmInfoBuilder(this.DtmSystemGuiLabel); }
        }

        public IDtmMessaging DtmMessaging
        {
            get { return this; }
        }

        public IDtmUiMessaging DtmUiMessaging { get; private set; }

        public IHardwareInformation HardwareInformation { get; private set; }

        public IOnlineOperation OnlineOperations { get; private set; }

        public IChannels Channels { get; private set; }

        public IDeviceData DeviceData { get; private set; }

        public IInstanceData InstanceData { get; private set; }

        public IFunction Functions { get; private set; }

        public ICommandFunction CommandFunction { get; private set; }

        public INetworkData NetworkData { get; private set; }

        public IProcessData ProcessData { get; private set; }

        public IProcessImage ProcessImage { get; private set; }

        public IChildDtmEvents ChildDtmEvents { get; private set; }

        public IComparison Comparison { get; private set; }

        public IReporting Reporting { get; private set; }

        public INetworkInfoValidation NetworkInfoValidation { get; private set; }

        public IPorts Ports { get; private set; }

        public IInstanceCustomConfiguration InstanceCustomConfiguration { get; private set; }

        public IDeviceCustomConfiguration DeviceCustomConfiguration { get; private set; }

        public DtmMessageTypes PrivateMessageTypes { get; private set; }

        /// <summary>
        /// The FDT version of the frame that runs the DTM.
        /// </summary>
        public Version CynorixVersion
        {
            get { return this._frame == null ? null : this._frame.CynorixVersion; }
        }

        public Guid DtmSystemTag { get; private set; }

        public string DtmSystemGuiLabel { get; set; }

        public TypeInfo ActiveType { get; private set; }

        public TraceEventType TraceLevel { get; set; }

        public bool IsDisposed { get; private set; }

        public void Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame)
        {
            this.DtmSystemGuiLabel = dtmInitData;
            this.DtmSystemTag = dtmSystemTag;
            this._frame = frame;
        }

        /// <summary>
        /// Writes the device's parameters into a new dataset.
        /// </summary>
        public void InitData(Guid typeId, IDataset dataset)
        {
            foreach (var parameter in this._parameters)
            {
                dataset.InstanceData.Add(parameter.Key, parameter.Value);
            }
        }

        /// <summary>
        /// Reads the device's parameters, and its label from the "Label" entry.
        /// </summary>
        public void LoadData(IDataset dataset, bool isCloned, CynorixList<ChangedTopologyNodes> newChildTopology)
        {
            if (dataset == null)
            {
                throw new ArgumentNullException("dataset");
            }

            this._parameters.Clear();
            foreach (var entry in dataset.InstanceData)
            {
                this._parameters[entry.Key] = entry.Value.ReadData();
            }

            IDataSubset label;
            if (dataset.InstanceData.TryGetValue("Label", out label))
            {
                this.DtmSystemGuiLabel = Encoding.UTF8.GetString(label.ReadData());
            }
        }

        public void LoadData(Guid newTypeId, IDataset dataset)
        {
            this.LoadData(dataset, false, null);
        }

        public IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return SampleAsyncResult.Run(
                operation =>
                {
                    foreach (var percentage in new[] { 50, 100 })
                    {
                        progress(new ProgressInfo { Percentage = percentage }, asyncState);
                    }

                    return null;
                },
                callback,
                asyncState);
        }

        public void EndConfiguration(IAsyncResult asyncResult)
        {
            SampleAsyncResult.End<object>(asyncResult);
        }

        public void Run()
        {
        }

        public void EnableCommunication(ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode)
        {
            this.SetOnlineState(OnlineState.Online);
        }

        public void DisableCommunication()
        {
            this.SetOnlineState(OnlineState.Offline);
        }

        public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return SampleAsyncResult.Run(operation => { this.DisableCommunication(); return null; }, callback, asyncState);
        }

        public void EndStopCommunication(IAsyncResult asyncResult)
        {
            SampleAsyncResult.End<object>(asyncResult);
        }

        public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return SampleAsyncResult.Run(operation => { this._frame = null; return null; }, callback, asyncState);
        }

        public void EndRelease(IAsyncResult asyncResult)
        {
            SampleAsyncResult.End<object>(asyncResult);
        }

        public IDtmRoleAccess GetDtmRoleAccess(Guid roleId)
        {
            throw new NotSupportedException("The sample DTM has no roles.");
        }

        /// <summary>
        /// The device answers each message with its text in upper case, reporting the answers so far; a cancel stops it before the next message.
        /// </summary>
        public IAsyncResult BeginSendMessages(CynorixList<DtmRequestMessage> requests, ProgressCallback<CynorixList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
        {
            return SampleAsyncResult.Run(
                operation =>
                {
                    var responses = new CynorixList<DtmResponseMessage>();
                    foreach (var request in requests)
                    {
                        if (operation.CancelRequested)
                        {
                            break;
                        }

                        responses.Add(new DtmResponseMessage { Text = request.Text.ToUpperInvariant() });
                        progress(new ProgressInfo<CynorixList<DtmResponseMessage>> { Percentage = 100 * responses.Count / requests.Count, Data = responses }, asyncState);
                    }

                    return responses;
                },
                callback,
                asyncState);
        }

        public void CancelSendMessages(IAsyncResult asyncResult)
        {
            SampleAsyncResult.Cancel(asyncResult);
        }

        public CynorixList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult)
        {
            return SampleAsyncResult.End<CynorixList<DtmResponseMessage>>(asyncResult);
        }

        public void Dispose()
        {
            this.IsDisposed = true;
        }

        private void SetOnlineState(OnlineState onlineState)
        {
            var handler = this.OnlineStateChanged;
            if (handler != null)
            {
                handler(onlineState);
            }
        }
    }
}
