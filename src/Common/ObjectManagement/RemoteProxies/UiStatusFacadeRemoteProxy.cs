/*
 * Stands in for a remote IUiStatusFacade. State properties and device-status reads go out as
 * remote calls by name. Eight events are kept locally as delegate fields, and the other side fires
 * them through RaiseEvent, which picks a field by event name. Adding a handler calls
 * CheckKeepAlive, and removing the last handler of an event calls CheckAllowCollection.
 * EventsIsRegisted reports whether any handler is still attached.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    using System;
    using Cynorix.Dtm;
    using Cynorix.Dtm.Ui;
    using Cynorix.Dtm.DataAccess;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

    internal class UiStatusFacadeRemoteProxy : RemoteProxyBase, IUiStatusFacade
    {
        /// <summary>
        /// A single lock guards every event field, so adds and removes on different events are
        /// serialized with their keep-alive and collection checks.
        /// </summary>
        private readonly object _eventHandlerLock = new object();

        /// <summary>
        /// One delegate field per event. Each stays null while that event has no handlers.
        /// </summary>
        private OnlineStateChangedEventHandler _onlineStateChanged;
        private CommunicationInProgressChangedEventHandler _communicationInProgressChanged;
        private ModifiedInDtmChangedEventHandler _modifiedInDtmChanged;
        private ModifiedInDeviceChangedEventHandler _modifiedInDeviceChanged;
        private DataSourceChangedHandler _dataSourceChanged;
        private ParametersSummaryStateChangedHandler _parametersSummaryStateChanged;
        private ServiceModeActiveChangedHandler _serviceModeActiveChanged;
        private DeviceStatusChangedEventHandler _deviceStatusChanged;

        public UiStatusFacadeRemoteProxy (ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        { }

        event OnlineStateChangedEventHandler IUiStatusFacade.OnlineStateChanged
        {
            // CheckKeepAlive runs on every add, including when handlers are already attached.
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
                    // Removing a handler that is not attached leaves the field as it is. If it is
                    // already null, CheckAllowCollection still runs.
                    _onlineStateChanged -= value;
                    if (_onlineStateChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event CommunicationInProgressChangedEventHandler IUiStatusFacade.CommunicationInProgressChanged
        {
            // Same add/remove pattern as OnlineStateChanged.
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

        event ModifiedInDtmChangedEventHandler IUiStatusFacade.ModifiedInDtmChanged
        {
            // Same add/remove pattern as OnlineStateChanged.
            add
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDtmChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDtmChanged -= value;
                    if (_modifiedInDtmChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event ModifiedInDeviceChangedEventHandler IUiStatusFacade.ModifiedInDeviceChanged
        {
            // Same add/remove pattern as OnlineStateChanged.
            add
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDeviceChanged += value;
                    CheckKeepAlive();
                }
            }

            remove
            {
                lock (_eventHandlerLock)
                {
                    _modifiedInDeviceChanged -= value;
                    if (_modifiedInDeviceChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event DataSourceChangedHandler IUiStatusFacade.DataSourceChanged
        {
            // Same add/remove pattern as OnlineStateChanged.
            add
            {
                lock (_eventHandlerLock)
                {
                    _dataSourceChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _dataSourceChanged -= value;
                    if (_dataSourceChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event ParametersSummaryStateChangedHandler IUiStatusFacade.ParametersSummaryStateChanged
        {
            // Same add/remove pattern as OnlineStateChanged.
            add
            {
                lock (_eventHandlerLock)
                {
                    _parametersSummaryStateChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _parametersSummaryStateChanged -= value;
                    if (_parametersSummaryStateChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event ServiceModeActiveChangedHandler IUiStatusFacade.ServiceModeActiveChanged
        {
            // Same add/remove pattern as OnlineStateChanged.
            add
            {
                lock (_eventHandlerLock)
                {
                    _serviceModeActiveChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _serviceModeActiveChanged -= value;
                    if (_serviceModeActiveChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event DeviceStatusChangedEventHandler IUiStatusFacade.DeviceStatusChanged
        {
            // Same add/remove pattern as OnlineStateChanged.
            add
            {
                lock (_eventHandlerLock)
                {
                    _deviceStatusChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _deviceStatusChanged -= value;
                    if (_deviceStatusChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        /// <summary>
        /// Each getter below makes a remote property read by name on every access. No value is
        /// cached here.
        /// </summary>
        bool IUiStatusFacade.IsCommunicationAllowed
        {
            get { return this.InvokePropertyGet<bool>("IsCommunicationAllowed"); }
        }

        OnlineState IUiStatusFacade.OnlineState
        {
            get { return this.InvokePropertyGet<OnlineState>("OnlineState"); }
        }

        bool IUiStatusFacade.CommunicationInProgress
        {
            get { return this.InvokePropertyGet<bool>("CommunicationInProgress"); }
        }

        DataSource IUiStatusFacade.DataSource
        {
            get { return this.InvokePropertyGet<DataSource>("DataSource"); }
        }

        ModificationInDtm IUiStatusFacade.ModifiedInDtm
        {
            get { return this.InvokePropertyGet<ModificationInDtm>("ModifiedInDtm"); }
        }

        /// <summary>
        /// This property and the next three are public, so unlike the explicit members they can
        /// also be called on the class type itself.
        /// </summary>
        public Nullable<ModificationInDevice> ModifiedInDevice
        {
            // The type argument is nullable, so a null result can come through.
            get { return this.InvokePropertyGet<Nullable<ModificationInDevice>>("ModifiedInDevice"); }
        }

        ParametersSummaryState IUiStatusFacade.ParameterSummaryState
        {
            get { return this.InvokePropertyGet<ParametersSummaryState>("ParameterSummaryState"); }
        }

        bool IUiStatusFacade.ServiceModeIsActive
        {
            get { return this.InvokePropertyGet<bool>("ServiceModeIsActive"); }
        }

        public string ServiceModeDescriptor
        {
            get { return this.InvokePropertyGet<string>("ServiceModeDescriptor"); }
        }

        public bool SupportsOnlineOperation
        {
            get { return this.InvokePropertyGet<bool>("SupportsOnlineOperation"); }
        }

        public DeviceStatus CachedDeviceStatus
        {
            get { return this.InvokePropertyGet<DeviceStatus>("CachedDeviceStatus"); }
        }

        public IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Uses the helper form without a type argument, since the only inputs are the progress
            // delegate, callback and state.
            return InvokeBeginAsyncMethod("BeginReadDeviceStatus", progress, callback, asyncState);
        }

        public DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<DeviceStatus>("EndReadDeviceStatus", asyncResult);
        }

        /// <summary>
        /// The fields are read without the lock. A delegate's invocation list never changes in
        /// place, so the value passed on stays fixed even if handlers are added or removed
        /// meanwhile.
        /// </summary>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            MulticastDelegate eventHandler;
            switch (eventName)
            {
                case "OnlineStateChanged":
                    // The field may be null when nothing is subscribed, and it is passed on as it
                    // is.
                    eventHandler = _onlineStateChanged;
                    break;
                case "CommunicationInProgressChanged":
                    eventHandler = _communicationInProgressChanged;
                    break;
                case "ModifiedInDtmChanged":
                    eventHandler = _modifiedInDtmChanged;
                    break;
                case "ModifiedInDeviceChanged":
                    eventHandler = _modifiedInDeviceChanged;
                    break;
                case "DataSourceChanged":
                    eventHandler = _dataSourceChanged;
                    break;
                case "ParametersSummaryStateChanged":
                    eventHandler = _parametersSummaryStateChanged;
                    break;
                case "ServiceModeActiveChanged":
                    eventHandler = _serviceModeActiveChanged;
                    break;
                case "DeviceStatusChanged":
                    eventHandler = _deviceStatusChanged;
                    break;
                default:
                    // An unknown event name returns null without calling DoRaiseEvent.
                    return null;
            }

            return DoRaiseEvent(eventHandler, parameters);
        }

        /// <summary>
        /// Returns true while at least one of the eight events has a handler.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _onlineStateChanged != null 
                || _communicationInProgressChanged != null 
                || _modifiedInDtmChanged != null
                || _modifiedInDeviceChanged != null
                || _dataSourceChanged != null
                || _parametersSummaryStateChanged != null
                || _serviceModeActiveChanged != null
                || _deviceStatusChanged != null;
        }
    }
}
