/*
 * Checks, through pairs of linked object tables, that calls made on one side reach real objects on
 * the other and that their results, progress, exceptions, events and delegates come back. Every
 * test except the factory one builds a fresh Sides inside a using block and loads the sample DTM
 * classes or exposes a double from Doubles.cs across it. The assertions then read results on the
 * calling side, state on the doubles, and the tables' private bookkeeping.
 * RemoteProxyBase.GetKeepAliveProxies is static and shared, so the event test compares its
 * contents before and after a subscription rather than expecting an exact list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Cynorix.ClrExtension.Common;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;
using Cynorix.ClrExtension.Exceptions;
using Cynorix.Communication;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;
using Cynorix.Frame.Storage;
using Cynorix.Frame.Ui;
using SampleVendor.Dtm;
using Xunit;

namespace Cynorix.ClrExtension.Tests
{
    /// <summary>
    /// Every kind of call that RemoteProxyBase and ManagedObjectTable carry, from the frame to the surrogate and back.
    /// </summary>
    public class CallTests
    {
        /// <summary>
        /// Upper bound for every wait, so a call that never completes makes WaitOne return false
        /// and fails its assertion instead of hanging the test run.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        [Fact]
        public void AsynchronousCallsCompleteReportProgressAndReachTheDtmsCancel()
        {
            using (var sides = new Sides())
            {
                var dtm = sides.Frame.LoadDtm(SurrogateTests.LoadingInfo<SampleDtm>());
                var percentages = new List<int>();
                var completed = new ManualResetEvent(false);

                // The progress callback collects percentages and the AsyncCallback signals
                // completion; the list is checked only after completion and EndConfiguration, so
                // every report is expected to have arrived by then.
                var configuration = dtm.BeginConfiguration((progress, state) => percentages.Add(progress.Percentage), asyncResult => completed.Set(), null);

                Assert.True(completed.WaitOne(Timeout));
                Assert.True(configuration.IsCompleted);
                dtm.EndConfiguration(configuration);
                // Two reports are expected, 50 then 100, in that order.
                Assert.Equal(new[] { 50, 100 }, percentages);

                var messaging = dtm.DtmMessaging;
                var requests = new CynorixList<DtmRequestMessage> { new DtmRequestMessage { Text = "a" }, new DtmRequestMessage { Text = "b" } };
                var reported = new List<string>();
                var begun = new ManualResetEvent(false);
                var cancelled = new ManualResetEvent(false);
                IAsyncResult sending = null;
                // The progress lambda captures sending before BeginSendMessages has assigned it,
                // so it first blocks on begun, which is set only after the assignment below;
                // without that wait it could cancel with a null sending.
                sending = messaging.BeginSendMessages(
                    requests,
                    (progress, state) =>
                    {
                        begun.WaitOne(Timeout);
                        // Records the text of the last item reported plus the asyncState, "first",
                        // which is passed through unchanged.
                        reported.Add(progress.Data.Last().Text + " " + state);
                        // Cancelling from inside the first progress report is expected to stop the
                        // send after request "a": End returns only its response "A", and the
                        // callback runs exactly once, giving "A first".
                        messaging.CancelSendMessages(sending);
                        cancelled.Set();
                    },
                    null,
                    "first");
                begun.Set();

                Assert.True(cancelled.WaitOne(Timeout));
                Assert.Equal(new[] { "A" }, messaging.EndSendMessages(sending).Select(response => response.Text));
                Assert.Equal(new[] { "A first" }, reported);
            }
        }

        [Fact]
        public void ExceptionsAreRethrownWithTheirTypeAndMessageOrAsClrExtensionException()
        {
            using (var sides = new Sides())
            {
                var dtm = sides.Frame.LoadDtm(SurrogateTests.LoadingInfo<SampleDtm>());
                var progressUi = sides.Expose<IProgressUi>(new CallingBack());
                var function = sides.Frame.LoadStaticFunction(SurrogateTests.LoadingInfo<SampleStaticFunction>());

                // The DTM's ArgumentNullException is expected to arrive as the same type, with the
                // message built for parameter name "dataset".
                var rethrown = Assert.Throws<ArgumentNullException>(() => dtm.LoadData(null, false, null));
                // SampleStaticFunction throws for any function id but 1 before it starts any work,
                // so the exception must come out of BeginExecute itself rather than out of an End
                // call.
                var refusedBegin = Assert.Throws<ArgumentOutOfRangeException>(() => function.BeginExecute(2, new CynorixList<FunctionArgument>(), null, null, null));
                // CallingBack throws an exception type that cannot be serialized; it is expected
                // as a ClrExtensionException whose message still names the type and carries the
                // text, here built from 40 as "The display is gone at 40 %.".
                var undeserializable = Assert.Throws<ClrExtensionException>(() => progressUi.UpdateProgress(new ProgressInfo { Percentage = 40 }));
                var refusedSet = Assert.Throws<ArgumentException>(() => sides.Expose<IDataset>(new TestDataset()).FormatId = Guid.Empty);
                // Select wraps the dictionary's enumerator in a LINQ iterator, whose Reset throws
                // NotSupportedException, unlike the dictionary's own enumerator; the test expects
                // that type back through the proxy.
                var lazyEntries = sides.Expose<IEnumerable<KeyValuePair<string, IDataSubset>>>(new TestDataset().Select(entry => entry)).GetEnumerator();
                Assert.Throws<NotSupportedException>(() => lazyEntries.Reset());

                Assert.Equal(new ArgumentNullException("dataset").Message, rethrown.Message);
                Assert.Equal(new ArgumentOutOfRangeException("functionId", 2, "The sample offers function 1 only.").Message, refusedBegin.Message);
                Assert.Contains("UnserializableException", undeserializable.Message);
                Assert.Contains("The display is gone at 40 %.", undeserializable.Message);
                Assert.Equal(new ArgumentException("A dataset needs a format.", "value").Message, refusedSet.Message);
                // After the failed calls above, the frame table's private _outgoingAsyncCalls is
                // expected to be empty, so the refused Begin leaves no pending entry.
                Assert.Empty(PrivateField<IDictionary>(sides.FrameTable, "_outgoingAsyncCalls"));
            }
        }

        [Fact]
        public void FrameHandlerRunsForTheDtmsEventsUntilItUnsubscribes()
        {
            using (var sides = new Sides())
            {
                var dtm = sides.Frame.LoadDtm(SurrogateTests.LoadingInfo<SampleDtm>());
                var states = new List<OnlineState>();
                OnlineStateChangedEventHandler handler = state => states.Add(state);

                // The handler is subscribed only around EnableCommunication; any state change
                // after the unsubscribe must not reach it, so exactly one state, Online, is
                // expected.
                dtm.OnlineStateChanged += handler;
                dtm.EnableCommunication(null, ConnectMode.Normal);
                dtm.OnlineStateChanged -= handler;
                dtm.DisableCommunication();

                Assert.Equal(OnlineState.Online, Assert.Single(states));

                var status = new TestUiStatus();
                // The reference the frame table hands out for status becomes a proxy on the
                // surrogate table, so these subscriptions travel from the surrogate side to the
                // frame side.
                var statusOnSurrogateSide = (IUiStatusFacade)sides.SurrogateTable.GetOrAddRemoteObject(sides.FrameTable.AddLocalObject<IUiStatusFacade>(status));
                // Snapshot taken before any subscription, to show that subscribing is what puts
                // the proxy into the keep-alive list.
                var keptAliveBefore = RemoteProxyBase.GetKeepAliveProxies();
                // This handler stays subscribed, so the add and remove of OnlineStateChanged below
                // are expected to leave the proxy kept alive.
                statusOnSurrogateSide.DeviceStatusChanged += deviceStatus => { };
                statusOnSurrogateSide.OnlineStateChanged += handler;
                statusOnSurrogateSide.OnlineStateChanged -= handler;

                Assert.DoesNotContain((RemoteProxyBase)statusOnSurrogateSide, keptAliveBefore);
                Assert.Contains((RemoteProxyBase)statusOnSurrogateSide, RemoteProxyBase.GetKeepAliveProxies());

                // ITestDeviceStatusView declares no event itself; its only event sits on
                // ITestDeviceStatusSource, two interfaces up. Reflection on an interface type does
                // not list members of the interfaces it inherits, so connecting events must reach
                // them some other way.
                var deeplyInherited = sides.SurrogateTable.AddLocalObject<ITestDeviceStatusView>(status);
                var connected = sides.ToSurrogate.InvokeMethod(deeplyInherited, new MethodReference(MethodType.Normal, RemoteProxyBase.MethodConnectRemoteEvents), null);
                Assert.Null(connected.Exception);
            }
        }

        [Fact]
        public void DelegatesHandedAcrossCallBackIntoTheSideThatHandedThem()
        {
            using (var sides = new Sides())
            {
                var callingBack = new CallingBack();
                var calls = new List<string>();

                // Each CallingBack method calls the delegate it is handed before returning;
                // recording GetType().Name checks that the argument's concrete type survives the
                // trip back.
                sides.Expose<ICommunication>(callingBack).BeginConnect(new ConnectRequest(), message => calls.Add("abort " + message.GetType().Name), null, null, null);
                sides.Expose<ISubscription>(callingBack).BeginSubscriptionInitialization(new SubscribeRequest(), null, response => calls.Add("subscription " + response.GetType().Name), null, null);
                sides.Expose<IDtmUiFunction>(callingBack).BeginInit(null, 1, null, null, null, null, null, () => calls.Add("close me"), Guid.NewGuid(), false, null, null, null);
                var frame = new TestFrame();
                // The opposite direction: a frame object is proxied on the surrogate side, so the
                // cancel handler is handed from the surrogate side to the frame.
                var frameUiOnSurrogateSide = (IFrameUi)sides.SurrogateTable.GetOrAddRemoteObject(sides.FrameTable.AddLocalObject<IFrameUi>(frame));
                // TestFrame calls the handler at once and keeps its answer, so true must come back
                // across the proxy.
                frameUiOnSurrogateSide.ShowProgress("Reading", () => true);

                // Because every callback runs before its Begin returns, the calls are expected in
                // the order the Begins were made.
                Assert.Equal(new[] { "abort AbortMessage", "subscription TransactionResponse", "close me" }, calls);
                Assert.True(frame.CancelAnswer);
            }
        }

        [Fact]
        public void FrameObjectsPassedToTheDtmAreCalledThroughProxiesAndEnumerated()
        {
            using (var sides = new Sides())
            {
                var dtm = sides.Frame.LoadDtm(SurrogateTests.LoadingInfo<SampleDtm>());
                var stored = new TestDataset();
                // Label holds the UTF-8 bytes of "Pump 7"; the test expects the DTM to take its
                // label from them when loading.
                stored.Add("Label", Encoding.UTF8.GetBytes("Pump 7"));
                stored.Add("Range", new byte[] { 0, 100 });
                var created = new TestDataset();

                // TestFrame reports version 2.1, which is then expected from the DTM's
                // CynorixVersion.
                dtm.Init(null, "new device", Guid.NewGuid(), null, new TestFrame());
                dtm.LoadData(stored, false, null);
                dtm.InitData(Guid.NewGuid(), created);

                Assert.Equal(new Version(2, 1), dtm.CynorixVersion);
                Assert.Equal("Pump 7", dtm.DtmSystemGuiLabel);
                // Keys are sorted because dictionary enumeration order is not defined, and the
                // byte content of Range is compared as well as its key.
                Assert.Equal(new[] { "Label", "Range" }, created.Select(entry => entry.Key).OrderBy(key => key));
                Assert.Equal(new byte[] { 0, 100 }, created["Range"].ReadData());

                var format = Guid.NewGuid();
                // created is registered under IDataSubsetDictionary, while the property set below
                // names FormatId on IDataset by assembly-qualified name, so the call must reach a
                // member of another interface the object implements.
                var dictionary = sides.SurrogateTable.AddLocalObject<IDataSubsetDictionary>(created);
                // format comes from Guid.NewGuid, so it is not Guid.Empty and passes TestDataset's
                // setter check.
                var set = sides.ToSurrogate.InvokeMethod(dictionary, new MethodReference(MethodType.PropertySet, "FormatId", null, typeof(IDataset).AssemblyQualifiedName), new[] { ParameterCarrier.Create(format) });
                Assert.Null(set.Exception);
                Assert.Equal(format, created.FormatId);
            }
        }

        [Fact]
        public void DroppedProxyIsCollectedAndItsObjectDisposedAndRemoved()
        {
            using (var sides = new Sides())
            {
                var sampleDtm = new SampleDtm();
                // The proxy is made and dropped in a helper so that no local in this method keeps
                // it reachable.
                var reference = CreateAndDropProxy(sides, sampleDtm);

                // Up to 100 rounds of collection, finalizers and a 100 ms pause, about 10 seconds
                // in all, until the sample DTM reports that it was disposed.
                for (var waited = 0; waited < 100 && !sampleDtm.IsDisposed; waited++)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Thread.Sleep(100);
                }

                Assert.True(sampleDtm.IsDisposed);
                Assert.DoesNotContain(sides.SurrogateTable.GetAllObjects(), managedObject => managedObject.Reference.Id == reference.Id);
                // Disposing the reference that was already removed must not throw, or the test
                // fails.
                sides.ToSurrogate.InvokeDispose(reference);
            }
        }

        [Fact]
        public void ProxyHandedOnToAThirdSideForwardsThroughThePassThroughInvoker()
        {
            using (var frameAndMiddle = new Sides())
            using (var middleAndDevice = new Sides())
            {
                var dtmInMiddle = middleAndDevice.Frame.LoadDtm(SurrogateTests.LoadingInfo<SampleDtm>());
                // The frame-side pair exposes a proxy from the other pair, so each call crosses
                // twice: frame to middle, then middle to the DTM.
                var dtmInFrame = frameAndMiddle.Expose(dtmInMiddle);

                // The label given here is expected both on the DTM behind the middle proxy and in
                // the name that the information object returns across both hops.
                dtmInFrame.Init(null, "Pump 7", Guid.NewGuid(), null, null);
                var information = dtmInFrame.DtmInformation;

                Assert.Equal("Pump 7", dtmInMiddle.DtmSystemGuiLabel);
                Assert.Equal("Pump 7", information.GetDtmInfo().Name);
                var reference = ((RemoteProxyBase)information).ObjectReference;
                // The middle side is expected to hold a DtmInformationRemoteProxy under the
                // reference the frame sees, so the middle forwards information calls rather than
                // owning the object.
                Assert.IsType<DtmInformationRemoteProxy>(frameAndMiddle.SurrogateTable.GetObject<IDtmInformation>(reference));

                var functionInFrame = frameAndMiddle.Expose(middleAndDevice.Frame.LoadStaticFunction(SurrogateTests.LoadingInfo<SampleStaticFunction>()));
                // The refused function id must still surface as ArgumentOutOfRangeException after
                // two hops, and leave no entry in the middle table's private
                // _passThroughAsyncCalls.
                Assert.Throws<ArgumentOutOfRangeException>(() => functionInFrame.BeginExecute(2, new CynorixList<FunctionArgument>(), null, null, null));
                Assert.Empty(PrivateField<IDictionary>(middleAndDevice.FrameTable, "_passThroughAsyncCalls"));
            }
        }

        [Fact]
        public void FactoryMakesTheMatchingProxyForEachListedInterfaceAndRefusesOthers()
        {
            // Creation gets only the type through an ObjectReference and null for the other two
            // arguments, so the factory must choose its proxy from the type alone.
            var listed = new[]
            {
                typeof(IApplicationSpecificActions), typeof(IAuditTrail), typeof(Cynorix.Dtm.Channels.IChannels), typeof(IChildDtmEvents),
                typeof(Cynorix.Dtm.Functions.ICommandFunction), typeof(ICommunicationChannelProxy), typeof(ICommunicationChannel), typeof(ICommunication),
                typeof(IComparison), typeof(Cynorix.Frame.Storage.IDataset), typeof(Cynorix.Frame.Storage.IDataSubsetDictionary), typeof(Cynorix.Frame.Storage.IDataSubset),
                typeof(Cynorix.Dtm.AccessControl.IDeviceCustomConfiguration), typeof(Cynorix.Dtm.DataAccess.IDeviceData), typeof(IDtmInfoBuilder), typeof(IDtmInformation),
                typeof(IDtmMessaging), typeof(IDtmProxy), typeof(IDtmProxyRoleAccess), typeof(IDtm), typeof(IDtmRoleAccess), typeof(Cynorix.Dtm.Functions.IDtmUiCommandFunction),
                typeof(IDtmUiControlFunction), typeof(IDtmUiFunctionModal), typeof(IDtmUiFunctionNonModal), typeof(IDtmUiFunctionDualMode), typeof(IDtmUiFunction),
                typeof(IDtmUiMessaging), typeof(IFrame), typeof(IFrameUi), typeof(Cynorix.Dtm.Functions.IFunction), typeof(IHardwareInformation),
                typeof(Cynorix.Dtm.AccessControl.IInstanceCustomConfiguration), typeof(Cynorix.Dtm.DataAccess.IInstanceData), typeof(Cynorix.Dtm.Network.INetworkData),
                typeof(INetworkInfoValidation), typeof(IOnlineOperation), typeof(Cynorix.Dtm.Network.IPorts), typeof(IPhysicalTopology), typeof(Cynorix.Dtm.IO.IProcessData),
                typeof(Cynorix.Dtm.ProcessImage.IProcessImage), typeof(IProcessImageValidation), typeof(IProgressUi), typeof(IReporting), typeof(IScanning),
                typeof(IStandardActions), typeof(Cynorix.Dtm.Functions.IStaticFunction), typeof(Cynorix.Dtm.Functions.IStaticFunctionInformation), typeof(ISubscription),
                typeof(ISubTopology), typeof(ITopology), typeof(ITrace), typeof(IUiControl), typeof(Common.IUiStatusFacade),
                typeof(IEnumerable<KeyValuePair<string, Cynorix.Frame.Storage.IDataSubset>>), typeof(IEnumerator<KeyValuePair<string, Cynorix.Frame.Storage.IDataSubset>>)
            };
            // These delegate types yield a CallbackProxyBase whose CreateDelegate must return an
            // instance of the delegate type.
            var callbacks = new[] { typeof(CloseMeRequestHandler), typeof(AbortCallback), typeof(SubscriptionCallback), typeof(CancelEventHandler) };

            foreach (var type in listed)
            {
                Assert.IsAssignableFrom(type, RemoteProxyFactory.CreateRemoteProxy(new ObjectReference(type), null, null));
            }

            foreach (var type in callbacks)
            {
                Assert.IsAssignableFrom(type, ((CallbackProxyBase)RemoteProxyFactory.CreateRemoteProxy(new ObjectReference(type), null, null)).CreateDelegate());
            }

            // Types not on the list are refused with ArgumentException; IEnumerable<string> is
            // refused although an IEnumerable over KeyValuePair<string, IDataSubset> is accepted,
            // so the type arguments must match too.
            foreach (var type in new[] { typeof(IDisposable), typeof(IEnumerable<string>), typeof(Cynorix.Dtm.DataAccess.IData) })
            {
                Assert.Throws<ArgumentException>(() => RemoteProxyFactory.CreateRemoteProxy(new ObjectReference(type), null, null));
            }
        }

        /// <summary>
        /// Reads a private instance field by name from the target's runtime type. A field declared
        /// private in a base class is not found this way, and a renamed field makes GetField return
        /// null, so the call fails with NullReferenceException.
        /// </summary>
        private static T PrivateField<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ObjectReference CreateAndDropProxy(Sides sides, SampleDtm sampleDtm)
        {
            ObjectReference reference = null;
            // The proxy is created and its reference taken on a thread that has ended after Join,
            // so nothing on the test thread's stack keeps the proxy reachable; NoInlining keeps
            // the helper from being folded into its caller.
            var thread = new Thread(() => reference = ((RemoteProxyBase)sides.Expose<IDtm>(sampleDtm)).ObjectReference);
            thread.Start();
            thread.Join();
            return reference;
        }
    }
}
