/*
 * Acts locally for a remote online-operation object. The read, write and status calls are passed
 * by name as begin, cancel and end triples through the base class async helpers. The one
 * DeviceStatusChanged event is held in a local delegate field whose add and remove share a lock
 * with the CheckKeepAlive and CheckAllowCollection calls. Incoming events reach subscribers
 * through RaiseEvent, which looks the field up by event name.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm;
using Cynorix;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class OnlineOperationRemoteProxy: RemoteProxyBase, IOnlineOperation
  {              
    /// <summary>
    /// Serializes add and remove on _deviceStatusChanged; RaiseEvent reads the field without it.
    /// </summary>
    private readonly Object _eventHandlerLock = new Object();
    private DeviceStatusChangedEventHandler        _deviceStatusChanged;
    

    public OnlineOperationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {

    }

    #region Events
    event DeviceStatusChangedEventHandler IOnlineOperation.DeviceStatusChanged
    {
      add
      {
        lock(_eventHandlerLock)
        {
          _deviceStatusChanged += value;
          CheckKeepAlive();
        }
      }
      remove
      {
        lock(_eventHandlerLock)
        {
          _deviceStatusChanged -= value;

          // CheckAllowCollection is reached only when the last handler is removed. Removing a
          // handler that was never added leaves the field as it was, and if it was null the call
          // is made again.
          if(_deviceStatusChanged == null)
            CheckAllowCollection();
        }
      }
    }
    #endregion
    #region Properties
    /// <summary>
    /// Has only a getter, and each read goes through InvokePropertyGet; nothing is stored in this
    /// class.
    /// </summary>
    SupportedTransfer IOnlineOperation.SupportedTransfers
    {
      get
      {
        return InvokePropertyGet<SupportedTransfer>("SupportedTransfers");
      }
    }

    #endregion
    #region Methods
    IAsyncResult IOnlineOperation.BeginReadDataFromDevice(ProgressCallback progress, AsyncCallback callback, Object asyncState)
    {		
      return InvokeBeginAsyncMethod("BeginReadDataFromDevice", progress, callback, asyncState);
    }

    void IOnlineOperation.CancelReadDataFromDevice(IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelReadDataFromDevice", asyncResult);
    }

    void IOnlineOperation.EndReadDataFromDevice(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndReadDataFromDevice", asyncResult);
    }

    IAsyncResult IOnlineOperation.BeginWriteDataToDevice(ProgressCallback progress, AsyncCallback callback, Object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginWriteDataToDevice", progress, callback, asyncState);
    }

    void IOnlineOperation.CancelWriteDataToDevice(IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelWriteDataToDevice", asyncResult);
    }

    void IOnlineOperation.EndWriteDataToDevice(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndWriteDataToDevice", asyncResult);
    }

    IAsyncResult IOnlineOperation.BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback, Object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginReadDeviceStatus", progress, callback, asyncState);
    }

    /// <summary>
    /// Of the three operations, only the status read returns a value, and it has no cancel method
    /// here.
    /// </summary>
    DeviceStatus IOnlineOperation.EndReadDeviceStatus(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<Cynorix.Dtm.DeviceStatus>("EndReadDeviceStatus", asyncResult);
    }
    #endregion

    #region RaiseEvent
    internal override InvokeResult RaiseEvent(String eventName, Object[] parameters)
    {
      // Local copy of the field, taken once, so a concurrent unsubscribe does not change the
      // delegate being invoked.
      MulticastDelegate o;

      switch(eventName)
      {
        case "DeviceStatusChanged":
          o = _deviceStatusChanged;
          break;
        default:
          // Any name other than DeviceStatusChanged gets a null result.
          return null;
      }

      return DoRaiseEvent(o, parameters);
    }
    #endregion
    #region EventsIsRegisted
    protected override Boolean EventsIsRegisted()
    {
      return _deviceStatusChanged != null;
    }
    #endregion
  }
}
