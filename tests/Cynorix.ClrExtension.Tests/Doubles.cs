/*
 * Test doubles for frame and DTM objects that CallTests exposes across the tables, each giving a
 * fixed or recorded answer so a test can check what crossed. Several call a delegate they are
 * handed before returning, or throw a chosen exception, so a test sees the effect synchronously.
 * Most members outside a double's purpose throw NotSupportedException, so an unexpected call fails
 * at once. SlowLoadingDtm coordinates with a test through two static events shared by every
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Cynorix.ClrExtension.Common;
using IUiHost = Cynorix.ClrExtension.Common.Proxy.IUiHost;
using IUiHostWindow = Cynorix.ClrExtension.Common.Proxy.IUiHostWindow;
using IUiHostWindow2 = Cynorix.ClrExtension.Common.Proxy.IUiHostWindow2;
using Cynorix.Communication;
using Cynorix.Dtm;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;
using Cynorix.Frame.Storage;
using Cynorix.Frame.Ui;
using SampleVendor.Dtm;

namespace Cynorix.ClrExtension.Tests
{
    /// <summary>
    /// Test double of a frame: its version, and a frame UI whose progress display asks the caller's cancel handler at once.
    /// </summary>
    internal sealed class TestFrame : IFrame, IFrameUi
    {
        /// <summary>
        /// Null until ShowProgress runs; then it holds what the caller's cancel handler returned.
        /// </summary>
        public bool? CancelAnswer { get; private set; }

        /// <summary>
        /// The frame is its own UI, so calls made through either interface reach the same object
        /// and the same CancelAnswer.
        /// </summary>
        public IFrameUi FrameUi
        {
            get { return this; }
        }

        /// <summary>
        /// Never set, so these stay null.
        /// </summary>
        public ITopology Topology { get; private set; }

        public ITrace Trace { get; private set; }

        public IAuditTrail AuditTrail { get; private set; }

        public IProcessImageValidation ProcessImageValidation { get; private set; }

        public IPhysicalTopology PhysicalTopology { get; private set; }

        public Version CynorixVersion
        {
            // A new Version on each read, always 2.1, the value CallTests expects back from the
            // DTM.
            get { return new Version(2, 1); }
        }

        public IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            // The handler runs before ShowProgress returns, and the returned progress UI is always
            // null. A null handler throws NullReferenceException here.
            this.CancelAnswer = cancelCallback();
            return null;
        }

        /// <summary>
        /// Message boxes and opening or closing DTM user interfaces are not supported by this
        /// double.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText) { throw new NotSupportedException(); }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption) { throw new NotSupportedException(); }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button) { throw new NotSupportedException(); }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) { throw new NotSupportedException(); }

        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) { throw new NotSupportedException(); }

        public IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }

        public void EndOpenDtmUi(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }

        public void EndCloseDtmUi(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }

        public FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Test double of a frame's provider of windows for DTM user interfaces: one window that hosts window handles.
    /// </summary>
    internal sealed class TestUiHost : IUiHost, IUiHostWindow2
    {
        /// <summary>
        /// Raised only by RaiseLoadedAndCloseRequest; nothing else fires them.
        /// </summary>
        public event Action UiControlLoaded;

        public event Action UiCloseRequest;

        public IntPtr HostedWindow { get; private set; }

        public bool ForceClosed { get; private set; }

        /// <summary>
        /// Claims handle hosting while HostWpfControl throws, so only the window-handle path works
        /// with this double.
        /// </summary>
        public bool SupportsHwndHosting
        {
            get { return true; }
        }

        /// <summary>
        /// Ignores all its arguments and returns itself, so there is only ever one window and a
        /// later HostHwnd overwrites HostedWindow.
        /// </summary>
        public IUiHostWindow CreateWindow(HostWindowConfiguration configuration, IUiStatusFacade uiStatus, IStandardActions standardActions, IApplicationSpecificActions applicationSpecificActions)
        {
            return this;
        }

        public void HostHwnd(IntPtr windowHandle)
        {
            this.HostedWindow = windowHandle;
        }

        public void HostWpfControl(UIElement control)
        {
            throw new NotSupportedException();
        }

        public void ForceClose()
        {
            // Only records the request; nothing is closed or unhooked.
            this.ForceClosed = true;
        }

        /// <summary>
        /// What a person's actions make the window report: its control loaded, then a request to close.
        /// </summary>
        public void RaiseLoadedAndCloseRequest()
        {
            // Loaded is raised before the close request; an event without subscribers is skipped.
            this.UiControlLoaded?.Invoke();
            this.UiCloseRequest?.Invoke();
        }
    }

    /// <summary>
    /// Test double of the status that a frame's window shows for a DTM. It also stands under an interface whose event is
    /// declared two levels of inheritance down.
    /// </summary>
    internal sealed class TestUiStatus : IUiStatusFacade, ITestDeviceStatusView
    {
        /// <summary>
        /// The double never raises its events and leaves every property at its default; it exists
        /// so subscriptions can be added and removed across the tables.
        /// </summary>
        public event OnlineStateChangedEventHandler OnlineStateChanged;

        public event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged;

        public event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;

        public event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;

        public event DataSourceChangedHandler DataSourceChanged;

        public event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged;

        public event ServiceModeActiveChangedHandler ServiceModeActiveChanged;

        public event DeviceStatusChangedEventHandler DeviceStatusChanged;

        public bool IsCommunicationAllowed { get; private set; }

        public OnlineState OnlineState { get; private set; }

        public bool CommunicationInProgress { get; private set; }

        public DataSource DataSource { get; private set; }

        public ModificationInDtm ModifiedInDtm { get; private set; }

        public ParametersSummaryState ParameterSummaryState { get; private set; }

        public bool ServiceModeIsActive { get; private set; }
    }

    /// <summary>
    /// Declares the only event of this chain; ITestDeviceStatusDisplay and ITestDeviceStatusView
    /// add nothing, which leaves the event two levels above ITestDeviceStatusView.
    /// </summary>
    public interface ITestDeviceStatusSource
    {
        event DeviceStatusChangedEventHandler DeviceStatusChanged;
    }

    public interface ITestDeviceStatusDisplay : ITestDeviceStatusSource
    {
    }

    public interface ITestDeviceStatusView : ITestDeviceStatusDisplay
    {
    }

    /// <summary>
    /// Test double of the frame's storage: a dataset whose instance data is a dictionary, and which needs a format.
    /// </summary>
    internal sealed class TestDataset : IDataset, IDataSubsetDictionary
    {
        /// <summary>
        /// Subsets by key: Add throws ArgumentException on a duplicate key, and the indexer throws
        /// KeyNotFoundException for a missing one.
        /// </summary>
        private readonly Dictionary<string, IDataSubset> _subsets = new Dictionary<string, IDataSubset>();
        /// <summary>
        /// Starts as a fresh non-empty Guid, so a dataset always has a format, as the setter
        /// requires.
        /// </summary>
        private Guid _formatId = Guid.NewGuid();

        public event TransactionStartedEventHandler TransactionStarted;

        public event TransactionCommittedEventHandler TransactionCommitted;

        public event TransactionClosedEventHandler TransactionClosed;

        public Guid FormatId
        {
            get
            {
                return this._formatId;
            }

            set
            {
                // Guid.Empty is refused with parameter name "value", whose message CallTests
                // compares after the call crosses.
                if (value == Guid.Empty)
                {
                    throw new ArgumentException("A dataset needs a format.", "value");
                }

                this._formatId = value;
            }
        }

        /// <summary>
        /// Instance data is the dataset itself, so subsets added through either view land in the
        /// same dictionary; BulkData is never set and stays null.
        /// </summary>
        public IDataSubsetDictionary InstanceData
        {
            get { return this; }
        }

        public IDataSubsetDictionary BulkData { get; private set; }

        public IDataSubset this[string key]
        {
            get { return this._subsets[key]; }
        }

        public IDataSubset Add(string key, byte[] data)
        {
            return this.Add(key, data, null);
        }

        public IDataSubset Add(string key, byte[] data, string descriptor)
        {
            var subset = new Subset { Key = key, Descriptor = descriptor, Data = data };
            // The array is stored as given and ReadData returns that same array, so changes to it
            // after Add show through.
            this._subsets.Add(key, subset);
            return subset;
        }

        public bool Remove(string key) { return this._subsets.Remove(key); }

        public void Clear() { this._subsets.Clear(); }

        public bool ContainsKey(string key) { return this._subsets.ContainsKey(key); }

        public bool TryGetValue(string key, out IDataSubset dataSubset) { return this._subsets.TryGetValue(key, out dataSubset); }

        /// <summary>
        /// Hands out the dictionary's own enumerator, which supports Reset, in an order the
        /// dictionary does not define.
        /// </summary>
        public IEnumerator<KeyValuePair<string, IDataSubset>> GetEnumerator() { return this._subsets.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

        public LockResult StartTransaction() { throw new NotSupportedException(); }

        public void CommitTransaction() { throw new NotSupportedException(); }

        public void CloseTransaction(bool commitData) { throw new NotSupportedException(); }

        private sealed class Subset : IDataSubset
        {
            public string Key { get; set; }

            public string Descriptor { get; set; }

            public byte[] Data { get; set; }

            public byte[] ReadData() { return this.Data; }

            public void WriteData(byte[] data) { this.Data = data; }
        }
    }

    /// <summary>
    /// Test double of DTM objects that call the delegates they are handed at once, fail with an exception no formatter
    /// can carry, or make an empty control.
    /// </summary>
    internal sealed class CallingBack : ICommunication, ISubscription, IDtmUiControlFunction, IProgressUi
    {
        public string DtmSystemGuiLabel { get; set; }

        public TraceEventType TraceLevel { get; set; }

        public IAsyncResult BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Calls the delegate before returning, then returns an already completed Task as the
            // IAsyncResult; a null delegate throws NullReferenceException. The matching End
            // methods throw NotSupportedException, so callers must not end these calls.
            abortCallback(new AbortMessage());
            return Task.FromResult(0);
        }

        public IAsyncResult BeginSubscriptionInitialization(SubscribeRequest request, ProgressCallback progress, SubscriptionCallback subscriptionCallback, AsyncCallback callback, object asyncState)
        {
            subscriptionCallback(new TransactionResponse());
            return Task.FromResult(0);
        }

        public IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Asks to be closed right away, before BeginInit returns.
            closeMeRequestCallback();
            return Task.FromResult(0);
        }

        public void UpdateProgress(ProgressInfo progressInfo)
        {
            // Always throws, with the percentage in the text: 40 gives "The display is gone at 40
            // %.".
            throw new UnserializableException("The display is gone at " + progressInfo.Percentage + " %.");
        }

        /// <summary>
        /// An empty panel, which prefers no size.
        /// </summary>
        public object CreateControl()
        {
            return new System.Windows.Forms.Panel { Size = new System.Drawing.Size(200, 100) };
        }

        public void ControlLoaded() { throw new NotSupportedException(); }

        public void CancelConnect(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public ConnectResponse EndConnect(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public IAsyncResult BeginCommunicationRequest(CynorixList<TransactionRequest> request, Guid communicationReference, ProgressCallback<CynorixList<TransactionResponse>> progress, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }

        public void CancelCommunicationRequest(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public CynorixList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public IAsyncResult BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }

        public DisconnectResponse EndDisconnect(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public SubscribeResponse EndSubscriptionInitialization(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public IAsyncResult BeginSubscriptionTermination(UnsubscribeRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }

        public UnsubscribeResponse EndSubscriptionTermination(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public void EndInit(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState) { throw new NotSupportedException(); }

        public FunctionResult EndClose(IAsyncResult asyncResult) { throw new NotSupportedException(); }

        /// <summary>
        /// Not serializable: the binary formatter cannot carry it to the other side.
        /// </summary>
        internal sealed class UnserializableException : Exception
        {
            public UnserializableException(string message)
                : base(message)
            {
            }
        }
    }

    /// <summary>
    /// Test double of a DTM that is slow to load: its constructor waits until the test lets it finish.
    /// </summary>
    public sealed class SlowLoadingDtm : SampleDtm
    {
        /// <summary>
        /// Static, so every instance and test shares them; a ManualResetEvent stays set until
        /// reset, and nothing here resets it, so once MayFinish is set later instances no longer
        /// block.
        /// </summary>
        public static readonly ManualResetEvent Loading = new ManualResetEvent(false);

        public static readonly ManualResetEvent MayFinish = new ManualResetEvent(false);

        /// <summary>
        /// The SampleDtm constructor runs first; this body then signals that loading has begun and
        /// blocks its thread until a test sets MayFinish.
        /// </summary>
        public SlowLoadingDtm()
        {
            Loading.Set();
            MayFinish.WaitOne();
        }
    }
}
