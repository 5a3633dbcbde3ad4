using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.DataAccess;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DeviceDataRemoteProxy : RemoteProxyBase, IDeviceData
    {
        /// <summary>
        /// Local invocation lists for the two events; null means no handlers are attached.
        /// </summary>
        private DataInfoChangedEventHandler _dataInfoChanged;
        private ModifiedInDeviceChangedEventHandler _modifiedInDeviceChanged;

        /// <summary>
        /// A single lock serializes every add and remove accessor, since += and -= on a delegate
        /// field are read-modify-write and not atomic.
        /// </summary>
        private readonly object _eventHandlerLock = new object();

        public DeviceDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }


        event DataInfoChangedEventHandler IData.DataInfoChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _dataInfoChanged += value;
                    // Called after the handler is added and still under the lock, so the check
                    // already sees the new subscription.
                    CheckKeepAlive();
                }
            }

            remove
            {
                lock (_eventHandlerLock)
                {
                    _dataInfoChanged -= value;
                    // Runs only when this event has no handlers left; the other event may still
                    // have some, which EventsIsRegisted reports.
                    if (_dataInfoChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        event ModifiedInDeviceChangedEventHandler IDeviceData.ModifiedInDeviceChanged
        {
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

        ModificationInDevice IDeviceData.ModifiedInDevice
        {
            get
            {
                return InvokePropertyGet<ModificationInDevice>("ModifiedInDevice");
            }
        }

        IAsyncResult IData.BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginGetDataInfo", progress, callback, asyncState);
        }

        /// <summary>
        /// Cancel takes the IAsyncResult returned by the matching Begin call.
        /// </summary>
        void IData.CancelGetDataInfo(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelGetDataInfo", asyncResult);
        }

        DataInfo IData.EndGetDataInfo(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<DataInfo>("EndGetDataInfo", asyncResult);
        }

        /// <summary>
        /// The type arguments give the progress payload type first and the request list type
        /// second, matching the ProgressCallback and readRequests parameters.
        /// </summary>
        IAsyncResult IData.BeginRead(CynorixList<ReadRequest> readRequests, ProgressCallback<CynorixList<ResponseInfo>> progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<CynorixList<ResponseInfo>, CynorixList<ReadRequest>>("BeginRead", readRequests, progress, callback, asyncState);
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
            return InvokeBeginAsyncMethod<CynorixList<ResponseInfo>, CynorixList<WriteRequest>>("BeginWrite", writeRequests, progress, callback, asyncState);
        }

        void IData.CancelWrite(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelWrite", asyncResult);
        }

        CynorixList<ResponseInfo> IData.EndWrite(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<CynorixList<ResponseInfo>>("EndWrite", asyncResult);
        }

        /// <summary>
        /// The fields are read without the lock; delegates are immutable, so the captured value is
        /// a stable snapshot even if handlers change meanwhile.
        /// </summary>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            MulticastDelegate eventInvocationList;

            switch (eventName)
            {
                case "DataInfoChanged": eventInvocationList = _dataInfoChanged; break;
                case "ModifiedInDeviceChanged": eventInvocationList = _modifiedInDeviceChanged; break;
                // Unknown event names return null instead of raising anything.
                default: return null;
            }

            // The list may be null when no one has subscribed; it is passed to DoRaiseEvent as is.
            return DoRaiseEvent(eventInvocationList, parameters);
        }

        /// <summary>
        /// True while either event has at least one handler attached.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _dataInfoChanged != null ||
                   _modifiedInDeviceChanged != null;
        }
    }
}
