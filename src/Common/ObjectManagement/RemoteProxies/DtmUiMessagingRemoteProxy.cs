/*
 * Stands in locally for an object that implements IDtmUiMessaging and is identified by an
 * ObjectReference. UiMessageTypes and the send-messages calls are forwarded by member name through
 * the base class's invocation helpers. The four events are kept in local delegate fields, and
 * RaiseEvent fires the one that matches a given event name. Adding and removing handlers run under
 * one shared lock and notify the base class: CheckKeepAlive on each add, and CheckAllowCollection
 * when an event loses its last handler. EventsIsRegisted reports whether any event still has a
 * subscriber.
 */
using System;

using Cynorix;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmUiMessagingRemoteProxy : RemoteProxyBase, IDtmUiMessaging
    {
        #region IDtmUiMessaging Members
    
        /// <summary>
        /// Each event here has explicit add and remove accessors, so that changing the handler list
        /// and the CheckKeepAlive or CheckAllowCollection call happen together under
        /// _eventHandlerLock. The other three events repeat this pattern with their own field.
        /// </summary>
        event TransactionStartedEventHandler IDtmUiMessaging.TransactionStarted
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _transactionStarted += value;
                    // Called on every add, not only the first, while the lock is still held.
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _transactionStarted -= value;
                    // Delegate removal yields null only once the last handler is gone, so only
                    // then is CheckAllowCollection reached. Removing a handler from an event that
                    // is already empty also ends up here.
                    if (_transactionStarted == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }
        
        event TransactionCommittedEventHandler IDtmUiMessaging.TransactionCommitted
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _transactionCommitted += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _transactionCommitted -= value;
                    if (_transactionCommitted == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }
        
        event TransactionClosedEventHandler IDtmUiMessaging.TransactionClosed
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _transactionClosed += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _transactionClosed -= value;
                    if (_transactionClosed == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }
        
        event DtmUiEventOccuredEventHandler IDtmUiMessaging.DtmSpecificEventOccured
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _dtmSpecificEventOccured += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _dtmSpecificEventOccured -= value;
                    if (_dtmSpecificEventOccured == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }
        
        /// <summary>
        /// Fetched through the base invocation on every read; this class keeps no copy.
        /// </summary>
        DtmMessageTypes IDtmUiMessaging.UiMessageTypes
        {
            get
            {
                return InvokePropertyGet<DtmMessageTypes>("UiMessageTypes");
            }
        }

        /// <summary>
        /// This is the standard Begin/End pattern: EndSendMessages and CancelSendMessages take the
        /// IAsyncResult returned here. The first type argument matches both the End result and the
        /// progress callback's type, and the second is the request list's type.
        /// </summary>
        IAsyncResult IDtmUiMessaging.BeginSendMessages(CynorixList<DtmRequestMessage> requests, ProgressCallback<CynorixList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<CynorixList<DtmResponseMessage>, CynorixList<DtmRequestMessage>> ("BeginSendMessages", requests, progress, callback, asyncState);
        }

        void IDtmUiMessaging.CancelSendMessages(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelSendMessages", asyncResult);
        }

        CynorixList<DtmResponseMessage> IDtmUiMessaging.EndSendMessages(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<CynorixList<DtmResponseMessage>> ("EndSendMessages", asyncResult);
        }
        #endregion

        public DtmUiMessagingRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            :base (objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// Maps an event name to its handler field and passes that delegate, null if nobody
        /// subscribed, with the parameters to DoRaiseEvent. For example, "TransactionClosed"
        /// selects _transactionClosed. Names must match exactly and case-sensitively, and any other
        /// name returns null without raising anything.
        /// </summary>
        internal override InvokeResult RaiseEvent(String eventName, Object[] parameters)
        {
            MulticastDelegate Event;
            switch (eventName)
            {
                case "TransactionStarted":
                    Event = _transactionStarted;
                    break;
                case "TransactionCommitted":
                    Event = _transactionCommitted;
                    break;
                case "TransactionClosed":
                    Event = _transactionClosed;
                    break;
                case "DtmSpecificEventOccured":
                    Event = _dtmSpecificEventOccured;
                    break;
                default:
                    return null;
            }
            return DoRaiseEvent(Event, parameters);
        }
        
        /// <summary>
        /// True while at least one of the four events has a subscriber.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _transactionStarted != null ||
                _transactionCommitted != null ||
                _transactionClosed != null ||
                _dtmSpecificEventOccured != null;
        }

        private TransactionStartedEventHandler _transactionStarted;
        private TransactionCommittedEventHandler _transactionCommitted;
        private TransactionClosedEventHandler _transactionClosed;
        private DtmUiEventOccuredEventHandler _dtmSpecificEventOccured;
        /// <summary>
        /// One lock guards all four handler fields, so adds and removes on different events are
        /// serialized.
        /// </summary>
        private readonly Object _eventHandlerLock = new Object();
    }
}
