/*
 * Proxy for a remote IDataset: the format id, data subsets and transaction calls are forwarded by
 * name, while handlers for the three transaction events are kept in this proxy. Subscribing to any
 * event calls CheckKeepAlive; removing the last handler of one event calls CheckAllowCollection
 * even if another event still has handlers, and EventsIsRegisted reports whether any of the three
 * is non-null. Remote event notifications come in through RaiseEvent, which selects the delegate
 * by event name and passes it to DoRaiseEvent.
 */
using Cynorix.Frame.Storage;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DatasetRemoteProxy : RemoteProxyBase, IDataset
    {
        private TransactionStartedEventHandler _transactionStarted;
        private TransactionCommittedEventHandler _transactionCommitted;
        private TransactionClosedEventHandler _transactionClosed;
        /// <summary>
        /// One lock for all three events, so subscription changes on different events are also
        /// serialized.
        /// </summary>
        private readonly object _eventHandlerLock = new object();

        public DatasetRemoteProxy(
            ObjectReference objectReference,
            IManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        #region IDataset Members

        event TransactionStartedEventHandler IDataset.TransactionStarted
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _transactionStarted += value;
                    // Runs on every add, not only the first, so the base class is consulted each
                    // time a handler joins.
                    CheckKeepAlive();
                }
            }

            remove
            {
                lock (_eventHandlerLock)
                {
                    _transactionStarted -= value;
                    // Example: two handlers added and one removed leaves a non-null delegate and
                    // no check; removing the second makes it null and the check runs.
                    if (_transactionStarted == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event TransactionCommittedEventHandler IDataset.TransactionCommitted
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

        event TransactionClosedEventHandler IDataset.TransactionClosed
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

        System.Guid IDataset.FormatId
        {
            get { return InvokePropertyGet<System.Guid>("FormatId"); }
            // The setter is a remote write as well; the value is sent as given and nothing is
            // stored in this proxy.
            set { InvokePropertySet("FormatId", value); }
        }

        IDataSubsetDictionary IDataset.InstanceData
        {
            get { return InvokePropertyGet<IDataSubsetDictionary>("InstanceData"); }
        }

        IDataSubsetDictionary IDataset.BulkData
        {
            get { return InvokePropertyGet<IDataSubsetDictionary>("BulkData"); }
        }

        LockResult IDataset.StartTransaction()
        {
            // The LockResult comes from the remote side; this proxy does not track whether a
            // transaction is open.
            return InvokeSynchroneousMethod<LockResult>("StartTransaction");
        }

        void IDataset.CommitTransaction()
        {
            InvokeSynchroneousMethodVoid("CommitTransaction");
        }

        void IDataset.CloseTransaction(bool commitData)
        {
            // commitData is sent as the only argument.
            InvokeSynchroneousMethodVoid("CloseTransaction", commitData);
        }

        #endregion

        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            System.MulticastDelegate multicastDelegate;

            // Names are matched exactly against the three event names; anything else returns null.
            switch (eventName)
            {
                case "TransactionStarted":
                    multicastDelegate = _transactionStarted;
                    break;

                case "TransactionCommitted":
                    multicastDelegate = _transactionCommitted;
                    break;

                case "TransactionClosed":
                    multicastDelegate = _transactionClosed;
                    break;

                default:
                    return null;
            }

            return DoRaiseEvent(multicastDelegate, parameters);
        }

        /// <summary>
        /// True if any of the three events has a handler.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _transactionStarted != null ||
                _transactionCommitted != null ||
                _transactionClosed != null;
        }
    }
}
