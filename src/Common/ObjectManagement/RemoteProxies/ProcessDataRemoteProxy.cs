/*
 * Acts locally for a remote process-data object. The process-data fetch is passed by name as a
 * begin/end pair, SetIOSignalInfo is passed as a synchronous void call, and the ProcessDataChanged
 * event is held in a local delegate field. Subscribing calls CheckKeepAlive and unsubscribing the
 * last handler calls CheckAllowCollection, both under _eventHandlerLock. RaiseEvent dispatches
 * incoming events by name.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm.IO;
using Cynorix;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class ProcessDataRemoteProxy: RemoteProxyBase, IProcessData
  {                
    private readonly Object _eventHandlerLock = new Object();
    private ProcessDataChangedEventHandler        _processDataChanged;    

    public ProcessDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {

    }

    #region Events
    event ProcessDataChangedEventHandler Cynorix.Dtm.IO.IProcessData.ProcessDataChanged
    {
      add
      {
        lock(_eventHandlerLock)
        {
          _processDataChanged += value;
          CheckKeepAlive();
        }
      }
      remove
      {
        lock(_eventHandlerLock)
        {
          _processDataChanged -= value;

          // Runs only once the list is empty; removing one of several handlers leaves it non-null
          // and skips the check.
          if(_processDataChanged == null)
            CheckAllowCollection();
        }
      }
    }
    #endregion
    #region Methods
    IAsyncResult IProcessData.BeginGetProcessData(Guid protocolId, AsyncCallback callback, Object asyncState)
    {		
      return InvokeBeginAsyncMethod("BeginGetProcessData", protocolId, callback, asyncState);
    }

    ProcessDataInfo IProcessData.EndGetProcessData(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<Cynorix.Dtm.IO.ProcessDataInfo>("EndGetProcessData", asyncResult);
    }

    /// <summary>
    /// Blocks for the remote call, unlike the begin/end pair above; the four arguments are passed
    /// in this order.
    /// </summary>
    void IProcessData.SetIOSignalInfo(Guid protocolId, String id, String frameApplicationTag, Boolean isLocked)
    {
      InvokeSynchroneousMethodVoid("SetIOSignalInfo", protocolId, id, frameApplicationTag, isLocked);
    }
    #endregion

    #region RaiseEvent
    internal override InvokeResult RaiseEvent(String eventName, Object[] parameters)
    {
      // Reading the field once into this local means a handler removed concurrently still receives
      // this event.
      MulticastDelegate o;

      switch(eventName)
      {
        case "ProcessDataChanged":
          o = _processDataChanged;
          break;
        default:
          return null;
      }

      return DoRaiseEvent(o, parameters);
    }
    #endregion
    #region EventsIsRegisted
    protected override Boolean EventsIsRegisted()
    {
      return _processDataChanged != null;
    }
    #endregion
  }
}
