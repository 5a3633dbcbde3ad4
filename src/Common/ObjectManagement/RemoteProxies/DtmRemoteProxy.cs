/*
 * Stands in, on the client side, for a DTM object that lives behind the pipe: every IDtm property
 * read, property write and method call is sent through the RootRemoteProxy helpers as an
 * invocation keyed by the member's name string. The four IDtm events are kept locally as multicast
 * delegates, and one lock guards all of them. Adding a handler calls CheckKeepAlive, and a remove
 * that leaves an event's delegate null calls CheckAllowCollection. Incoming notifications enter
 * through RaiseEvent, which picks the delegate by event name and passes it to DoRaiseEvent.
 * Asynchronous operations use Begin/End pairs, so each End call needs the IAsyncResult that its
 * own Begin call returned.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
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
using UserInfo = Cynorix.UserInfo;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The Dtm remote proxy is the proxy for the Dtm interface located in the client process (CYNORIX 2.0 type side, user side, CynorixTest team side).
    /// It is used to receive all invocations of the Dtm interface to forward it to the CLR side (the server of the pipe).
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DtmRemoteProxy : RootRemoteProxy, IDtm
    {
        /// <summary>
        /// One lock shared by all four event accessors, so a change to any event and the
        /// CheckKeepAlive or CheckAllowCollection call that follows it happen as one step.
        /// </summary>
        private readonly object _eventHandlerLock = new object();
        /// <summary>
        /// Null means no local subscriber; RaiseEvent reads these four fields by event name.
        /// </summary>
        private ActiveTypeChangedEventHandler _activeTypeChanged;
        private OnlineStateChangedEventHandler _onlineStateChanged;
        private DeviceTypeCheckFinishedEventHandler _deviceTypeCheckFinished;
        private CommunicationInProgressChangedEventHandler _communicationInProgressChanged;

        /// <summary>
        /// Holds no state of its own beyond the event delegates; the reference, object table and
        /// invocation channel all go to the base class.
        /// </summary>
        public DtmRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        event ActiveTypeChangedEventHandler IDtm.ActiveTypeChanged
        {
            // Adding null still leaves the delegate unchanged yet still calls CheckKeepAlive,
            // because the call does not depend on the result.
            add
            {
                lock (_eventHandlerLock)
                {
                    _activeTypeChanged += value;
                    CheckKeepAlive();
                }
            }
            // Removing a handler that was never added leaves the delegate as it was. Removing from
            // an already null delegate yields null again, so CheckAllowCollection runs once more.
            remove
            {
                lock (_eventHandlerLock)
                {
                    _activeTypeChanged -= value;
                    if (_activeTypeChanged == null)
                    {
                        // Runs only when this one event has lost its last handler, even if other
                        // events still have subscribers.
                        CheckAllowCollection();
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern as ActiveTypeChanged, under the same shared lock.
        /// </summary>
        event OnlineStateChangedEventHandler IDtm.OnlineStateChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _onlineStateChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _onlineStateChanged -= value;
                    if (_onlineStateChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern, under the same shared lock.
        /// </summary>
        event DeviceTypeCheckFinishedEventHandler IDtm.DeviceTypeCheckFinished
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _deviceTypeCheckFinished += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _deviceTypeCheckFinished -= value;
                    if (_deviceTypeCheckFinished == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        /// <summary>
        /// Same add and remove pattern, under the same shared lock.
        /// </summary>
        event CommunicationInProgressChangedEventHandler IDtm.CommunicationInProgressChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _communicationInProgressChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _communicationInProgressChanged -= value;
                    if (_communicationInProgressChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        /// <summary>
        /// Each getter below makes a fresh remote read; nothing is cached here, so repeated reads
        /// each cross the pipe.
        /// </summary>
        IDtmInformation IDtm.DtmInformation { get { return InvokePropertyGet<IDtmInformation>("DtmInformation"); } }

        IDtmUiMessaging IDtm.DtmUiMessaging { get { return InvokePropertyGet<IDtmUiMessaging>("DtmUiMessaging"); } }

        IHardwareInformation IDtm.HardwareInformation { get { return InvokePropertyGet<IHardwareInformation>("HardwareInformation"); } }

        IOnlineOperation IDtm.OnlineOperations { get { return InvokePropertyGet<IOnlineOperation>("OnlineOperations"); } }

        IChannels IDtm.Channels { get { return InvokePropertyGet<IChannels>("Channels"); } }

        IDeviceData IDtm.DeviceData { get { return InvokePropertyGet<IDeviceData>("DeviceData"); } }

        IInstanceData IDtm.InstanceData { get { return InvokePropertyGet<IInstanceData>("InstanceData"); } }

        IFunction IDtm.Functions { get { return InvokePropertyGet<IFunction>("Functions"); } }

        ICommandFunction IDtm.CommandFunction { get { return InvokePropertyGet<ICommandFunction>("CommandFunction"); } }

        INetworkData IDtm.NetworkData { get { return InvokePropertyGet<INetworkData>("NetworkData"); } }

        IProcessData IDtm.ProcessData { get { return InvokePropertyGet<IProcessData>("ProcessData"); } }

        IProcessImage IDtm.ProcessImage { get { return InvokePropertyGet<IProcessImage>("ProcessImage"); } }

        IChildDtmEvents IDtm.ChildDtmEvents { get { return InvokePropertyGet<IChildDtmEvents>("ChildDtmEvents"); } }

        IComparison IDtm.Comparison { get { return InvokePropertyGet<IComparison>("Comparison"); } }

        IReporting IDtm.Reporting { get { return InvokePropertyGet<IReporting>("Reporting"); } }

        INetworkInfoValidation IDtm.NetworkInfoValidation { get { return InvokePropertyGet<INetworkInfoValidation>("NetworkInfoValidation"); } }

        IPorts IDtm.Ports { get { return InvokePropertyGet<IPorts>("Ports"); } }

        IDtmMessaging IDtm.DtmMessaging { get { return InvokePropertyGet<IDtmMessaging>("DtmMessaging"); } }

        IInstanceCustomConfiguration IDtm.InstanceCustomConfiguration { get { return InvokePropertyGet<IInstanceCustomConfiguration>("InstanceCustomConfiguration"); } }

        IDeviceCustomConfiguration IDtm.DeviceCustomConfiguration { get { return InvokePropertyGet<IDeviceCustomConfiguration>("DeviceCustomConfiguration"); } }

        /// <summary>
        /// Value types such as Version, Guid and TraceEventType come back through the same generic
        /// getter as the interface-typed properties.
        /// </summary>
        Version IDtm.CynorixVersion { get { return InvokePropertyGet<Version>("CynorixVersion"); } }

        Guid IDtm.DtmSystemTag { get { return InvokePropertyGet<Guid>("DtmSystemTag"); } }

        /// <summary>
        /// The only members here with a setter are DtmSystemGuiLabel and TraceLevel; each setter
        /// forwards the value under the same name string as its getter.
        /// </summary>
        string IDtm.DtmSystemGuiLabel
        {
            get { return InvokePropertyGet<string>("DtmSystemGuiLabel"); }
            // ReSharper disable once UnusedMember.Local
            set { InvokePropertySet("DtmSystemGuiLabel", value); }
        }

        TypeInfo IDtm.ActiveType { get { return InvokePropertyGet<TypeInfo>("ActiveType"); } }

        TraceEventType IDtm.TraceLevel
        {
            get { return InvokePropertyGet<TraceEventType>("TraceLevel"); }
            set { InvokePropertySet("TraceLevel", value); }
        }

        /// <summary>
        /// Arguments are forwarded in declaration order; the remote side receives them as a plain
        /// parameter list under the name "Init".
        /// </summary>
        void IDtm.Init(string dtmRootPath, string dtmInitData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame)
        {
            InvokeSynchroneousMethodVoid("Init", dtmRootPath, dtmInitData, dtmSystemTag, userInfo, frame);
        }

        void IDtm.InitData(Guid typeId, IDataset dataset)
        {
            InvokeSynchroneousMethodVoid("InitData", typeId, dataset);
        }

        /// <summary>
        /// Both LoadData overloads send the same name "LoadData", so only the number and types of
        /// the arguments tell them apart.
        /// </summary>
        void IDtm.LoadData(IDataset dataset, bool isCloned, CynorixList<ChangedTopologyNodes> newChildTopology)
        {
            InvokeSynchroneousMethodVoid("LoadData", dataset, isCloned, newChildTopology);
        }

        void IDtm.LoadData(Guid newTypeId, IDataset dataset)
        {
            InvokeSynchroneousMethodVoid("LoadData", newTypeId, dataset);
        }

        /// <summary>
        /// Returns the handle the caller must later pass to EndConfiguration; the progress and
        /// completion callbacks travel with the call.
        /// </summary>
        IAsyncResult IDtm.BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginConfiguration", progress, callback, asyncState);
        }

        /// <summary>
        /// Takes the IAsyncResult from BeginConfiguration and forwards it; this proxy does not
        /// check that the handle came from that call.
        /// </summary>
        void IDtm.EndConfiguration(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndConfiguration", asyncResult);
        }

        void IDtm.Run()
        {
            InvokeSynchroneousMethodVoid("Run");
        }

        void IDtm.EnableCommunication(ICommunicationChannelProxy parentCommunicationChannel, ConnectMode onlineConnectMode)
        {
            InvokeSynchroneousMethodVoid("EnableCommunication", parentCommunicationChannel, onlineConnectMode);
        }

        void IDtm.DisableCommunication()
        {
            InvokeSynchroneousMethodVoid("DisableCommunication");
        }

        /// <summary>
        /// Follows the same Begin/End handle rule as configuration; EndStopCommunication needs this
        /// returned IAsyncResult.
        /// </summary>
        IAsyncResult IDtm.BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginStopCommunication", progress, callback, asyncState);
        }

        void IDtm.EndStopCommunication(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndStopCommunication", asyncResult);
        }

        /// <summary>
        /// The deleteInstance flag goes in front of the usual progress, callback and state
        /// arguments.
        /// </summary>
        IAsyncResult IDtm.BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginRelease", deleteInstance, progress, callback, asyncState);
        }

        void IDtm.EndRelease(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndRelease", asyncResult);
        }

        /// <summary>
        /// Uses the two-type-argument form of the synchronous call, with the return type first and
        /// then the single argument type, Guid.
        /// </summary>
        IDtmRoleAccess IDtm.GetDtmRoleAccess(Guid roleId)
        {
            return InvokeSynchroneousMethod<IDtmRoleAccess, Guid>("GetDtmRoleAccess", roleId);
        }

        /// <summary>
        /// Called with the name of an event raised on the remote side. For example,
        /// "OnlineStateChanged" selects _onlineStateChanged and hands it, with the given
        /// parameters, to DoRaiseEvent.
        /// </summary>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            // Copies the field into a local; since delegates are immutable, a handler added or
            // removed after this copy does not affect this raise.
            MulticastDelegate theDelegate;

            // Reads the delegate fields without taking _eventHandlerLock, so a raise does not wait
            // on subscriber changes.
            switch (eventName)
            {
                case "ActiveTypeChanged":
                    theDelegate = _activeTypeChanged;
                    break;

                case "OnlineStateChanged":
                    theDelegate = _onlineStateChanged;
                    break;

                case "DeviceTypeCheckFinished":
                    theDelegate = _deviceTypeCheckFinished;
                    break;

                case "CommunicationInProgressChanged":
                    theDelegate = _communicationInProgressChanged;
                    break;
                // An unknown name such as "Foo" returns null and never reaches DoRaiseEvent.
                default:
                    return null;
            }

            // The delegate may be null when no one subscribed; it is passed on as is.
            return DoRaiseEvent(theDelegate, parameters);
        }

        /// <summary>
        /// Returns true as soon as any one of the four events has at least one handler, and false
        /// only when all four are null.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _activeTypeChanged != null || _onlineStateChanged != null || _deviceTypeCheckFinished != null || _communicationInProgressChanged != null;
        }
    }
}
