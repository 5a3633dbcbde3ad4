/*
 * Proxies a remote IInstanceData. Getting data info, reading values and writing values are each
 * forwarded by name as a Begin/Cancel/End triple, and ModifiedInDtm is read through the base
 * invocation on each access. Three events are held in local delegate fields that share
 * _eventHandlerLock: adding a handler calls CheckKeepAlive, and removing an event's last handler
 * calls CheckAllowCollection. RaiseEvent maps an incoming event name to the matching field, and
 * EventsIsRegisted reports whether any field still has handlers.
 */
using System;

using Cynorix;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.DataAccess;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class InstanceDataRemoteProxy : RemoteProxyBase, IInstanceData
    {
        #region IInstanceData Members
    
        /// <summary>
        /// DataInfoChanged is declared on the IData base interface, so it is implemented as
        /// IData.DataInfoChanged rather than under IInstanceData.
        /// </summary>
        event DataInfoChangedEventHandler IData.DataInfoChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _dataInfoChanged += value;
                    // Called on each add while the lock is held, as for the other two events.
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _dataInfoChanged -= value;
                    if (_dataInfoChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }
        
        event ModifiedInDtmChangedEventHandler IInstanceData.ModifiedInDtmChanged
        {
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
        
        /// <summary>
        /// Uses the same DataInfoChangedEventHandler type as DataInfoChanged but has its own field,
        /// so a subscriber to one is never called for the other.
        /// </summary>
        event DataInfoChangedEventHandler IInstanceData.DataValueChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _dataValueChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _dataValueChanged -= value;
                    // Null here means only this event has no handler left; the other two fields
                    // are untouched.
                    if (_dataValueChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }
        ModificationInDtm IInstanceData.ModifiedInDtm
        {
            get
            {
                return InvokePropertyGet<ModificationInDtm>("ModifiedInDtm");
            }
        }
        #endregion

        #region IData Members
    
        /// <summary>
        /// There is no typed argument, so only the progress callback, async callback and state go
        /// along. EndGetDataInfo and CancelGetDataInfo take the IAsyncResult returned here.
        /// </summary>
        IAsyncResult IData.BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginGetDataInfo", progress, callback, asyncState);
        }

        void IData.CancelGetDataInfo(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelGetDataInfo", asyncResult);
        }

        DataInfo IData.EndGetDataInfo(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<DataInfo>("EndGetDataInfo", asyncResult);
        }

        IAsyncResult IData.BeginRead(CynorixList<ReadRequest> readRequests, ProgressCallback<CynorixList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            // The first type argument is the response list type, shared by the progress callback
            // and EndRead; the second is the request list type.
            return InvokeBeginAsyncMethod<CynorixList<ResponseInfo>, CynorixList<ReadRequest>>
                ("BeginRead", readRequests, progress, callback, asyncState);
        }

        void IData.CancelRead(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelRead", asyncResult);
        }

        CynorixList<ResponseInfo> IData.EndRead(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<CynorixList<ResponseInfo>>("EndRead", asyncResult);
        }

        IAsyncResult IData.BeginWrite(CynorixList<WriteRequest> writeRequests, ProgressCallback<CynorixList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            // Same shape as BeginRead, but with WriteRequest items; EndWrite returns the
            // ResponseInfo list.
            return InvokeBeginAsyncMethod<CynorixList<ResponseInfo>, CynorixList<WriteRequest>>
                ("BeginWrite", writeRequests, progress, callback, asyncState);
        }

        void IData.CancelWrite(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelWrite", asyncResult);
        }

        CynorixList<ResponseInfo> IData.EndWrite(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<CynorixList<ResponseInfo>>("EndWrite", asyncResult);
        }
        #endregion

        public InstanceDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            :base (objectReference, managedObjectTable, remoteInvocation)
        {
        }
        /// <summary>
        /// Event names must match exactly and case-sensitively. "DataValueChanged" and
        /// "DataInfoChanged" share a handler type but select different fields. An unknown name
        /// returns null and raises nothing.
        /// </summary>
        internal override InvokeResult RaiseEvent(String eventName, Object[] parameters)
        {
            MulticastDelegate Event;
            switch (eventName)
            {
                case "DataInfoChanged":
                    Event = _dataInfoChanged;
                    break;
                case "ModifiedInDtmChanged":
                    Event = _modifiedInDtmChanged;
                    break;
                case "DataValueChanged":
                    Event = _dataValueChanged;
                    break;
                default:
                    return null;
            }
            return DoRaiseEvent(Event, parameters);
        }
        
        protected override bool EventsIsRegisted()
        {
            // True while any of the three events has at least one subscriber.
            return (_dataInfoChanged != null) ||
                   (_modifiedInDtmChanged != null) ||
                   (_dataValueChanged != null);
        }

        private DataInfoChangedEventHandler _dataInfoChanged;
        private ModifiedInDtmChangedEventHandler _modifiedInDtmChanged;
        private DataInfoChangedEventHandler _dataValueChanged;
        /// <summary>
        /// Guards all three handler fields, so adds and removes on different events are serialized.
        /// </summary>
        private readonly Object _eventHandlerLock = new Object();
    }
}
