using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The DtmUiFunctionNonModal Remote Proxy is the proxy for the IDtmUiFunctionNonModal interface located in the client process (CYNORIX 2.0 type side, user side, CynorixTest team side).
    /// It is used to receive all invocations of the IDtmUiFunctionNonModal interface to forward it to the CLR side (the server of the pipe).
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DtmUiFunctionNonModalRemoteProxy : DtmUiControlFunctionRemoteProxy, IDtmUiFunctionNonModal
    {
        /// <summary>
        /// Declared in this class itself, so it guards only the three events below, and all of
        /// their add and remove accessors share it.
        /// </summary>
        private readonly object _eventHandlerLock = new object();
        /// <summary>
        /// Null means no local subscriber; RaiseEvent selects these fields by event name.
        /// </summary>
        private DataSourceChangedHandler _dataSourceChanged;
        private ParametersSummaryStateChangedHandler _parametersSummaryStateChanged;
        private ServiceModeActiveChangedHandler _serviceModeActiveChanged;

        public DtmUiFunctionNonModalRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region Implementation of IDtmUiFunctionNonModal

        /// <summary>
        /// Get-only on this proxy; each read crosses the pipe again and nothing is cached.
        /// </summary>
        UiOperationMode IDtmUiFunctionNonModal.OperationMode
        {
            get { return InvokePropertyGet<UiOperationMode>("OperationMode"); }
        }

        ParametersSummaryState IDtmUiFunctionNonModal.CurrentParameterSummaryState
        {
            get { return InvokePropertyGet<ParametersSummaryState>("CurrentParameterSummaryState"); }
        }

        DataSource IDtmUiFunctionNonModal.CurrentDataSource
        {
            get { return InvokePropertyGet<DataSource>("CurrentDataSource"); }
        }

        IApplicationSpecificActions IDtmUiFunctionNonModal.CustomActions
        {
            get { return InvokePropertyGet<IApplicationSpecificActions>("CustomActions"); }
        }

        IStandardActions IDtmUiFunctionNonModal.StandardActions
        {
            get { return InvokePropertyGet<IStandardActions>("StandardActions"); }
        }

        /// <summary>
        /// Adding a handler, even null, calls CheckKeepAlive; removing runs CheckAllowCollection
        /// whenever the result is null, including a remove from an already empty event.
        /// </summary>
        event DataSourceChangedHandler IDtmUiFunctionNonModal.DataSourceChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _dataSourceChanged += value;
                    CheckKeepAlive();
                }
            }
            // Removing a handler that was never added leaves the delegate unchanged.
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

        /// <summary>
        /// Same add and remove pattern as DataSourceChanged, under the same lock.
        /// </summary>
        event ParametersSummaryStateChangedHandler IDtmUiFunctionNonModal.ParametersSummaryStateChanged
        {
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

        /// <summary>
        /// Same add and remove pattern, under the same lock.
        /// </summary>
        event ServiceModeActiveChangedHandler IDtmUiFunctionNonModal.ServiceModeActiveChanged
        {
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
        #endregion

        /// <summary>
        /// For example, "ServiceModeActiveChanged" picks _serviceModeActiveChanged and forwards it,
        /// with the parameters, to DoRaiseEvent.
        /// </summary>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            // The local copy is a snapshot; handlers changed after this read do not affect this
            // raise, and the fields are read without the lock.
            System.MulticastDelegate theDelegate;
            switch (eventName)
            {
                case "DataSourceChanged":
                    theDelegate = _dataSourceChanged;
                    break;

                case "ParametersSummaryStateChanged":
                    theDelegate = _parametersSummaryStateChanged;
                    break;

                case "ServiceModeActiveChanged":
                    theDelegate = _serviceModeActiveChanged;
                    break;
                // Any other name, including the event names of other proxy classes, returns null
                // here without calling the base class.
                default:
                    return null;
            }

            // A null delegate, meaning no subscribers, is forwarded unchanged.
            return DoRaiseEvent(theDelegate, parameters);
        }

        /// <summary>
        /// True while any of the three events has a handler; false only when all three delegates
        /// are null.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _dataSourceChanged != null || _parametersSummaryStateChanged != null || _serviceModeActiveChanged != null;
        }
    }
}
