/*
 * Acts locally for a remote process-image object. The BusMasterInfo property and the process-image
 * get/set calls are passed by name through the base class helpers. The get call has begin, cancel
 * and end, while the set call has only begin and end. ProcessImageChanged is kept in a local
 * delegate field under the same keep-alive and collection checks on add and remove. RaiseEvent
 * maps the incoming event name to that field.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm.ProcessImage;
using Cynorix;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class ProcessImageRemoteProxy: RemoteProxyBase, IProcessImage
  {              
    /// <summary>
    /// Held during add and remove of _processImageChanged only; RaiseEvent and EventsIsRegisted
    /// read the field unlocked.
    /// </summary>
    private readonly Object _eventHandlerLock = new Object();
    private ProcessImageChangedEventHandler _processImageChanged;    

    public ProcessImageRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {

    }

    #region Events
    event ProcessImageChangedEventHandler IProcessImage.ProcessImageChanged
    {
      add
      {
        lock(_eventHandlerLock)
        {
          _processImageChanged += value;
          CheckKeepAlive();
        }
      }
      remove
      {
        lock(_eventHandlerLock)
        {
          _processImageChanged -= value;

          // A removal that leaves other handlers skips CheckAllowCollection, and removal from an
          // empty list calls it again.
          if(_processImageChanged == null)
            CheckAllowCollection();
        }
      }
    }
    #endregion
    #region Properties    
    /// <summary>
    /// Each get and set goes to InvokePropertyGet or InvokePropertySet; nothing is stored in this
    /// class.
    /// </summary>
    Cynorix.CynorixList<Cynorix.Dtm.ProcessImage.BusMasterInfo> IProcessImage.BusMasterInfo
    {
      get
      {
        return InvokePropertyGet<Cynorix.CynorixList<Cynorix.Dtm.ProcessImage.BusMasterInfo>>("BusMasterInfo");
      }
      set
      {
        InvokePropertySet("BusMasterInfo", value);
      }
    }
    #endregion
    #region Methods
    IAsyncResult IProcessImage.BeginGetProcessImageInfo(String masterId, ProgressCallback progress, AsyncCallback callback, Object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginGetProcessImageInfo", masterId, progress, callback, asyncState);
    }

    void IProcessImage.CancelGetProcessImageInfo(IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelGetProcessImageInfo", asyncResult);
    }

    ProcessImageInfo IProcessImage.EndGetProcessImageInfo(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<Cynorix.Dtm.ProcessImage.ProcessImageInfo>("EndGetProcessImageInfo", asyncResult);
    }

    /// <summary>
    /// Unlike the get operation, the set operation has no cancel method here.
    /// </summary>
    IAsyncResult IProcessImage.BeginSetProcessImageInfo(string masterId, ProcessImageInfo processImageDescription, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      return this.InvokeBeginAsyncMethod("BeginSetProcessImageInfo", masterId, processImageDescription, progress, callback, asyncState);
    }

    void IProcessImage.EndSetProcessImageInfo(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndSetProcessImageInfo", asyncResult);
    }

    /// <summary>
    /// This overload takes no protocol id, unlike IProcessData.SetIOSignalInfo, and it blocks for
    /// the remote call.
    /// </summary>
    void IProcessImage.SetIOSignalInfo(String id, String frameApplicationTag, Boolean isLocked)
    {
      InvokeSynchroneousMethodVoid("SetIOSignalInfo", id, frameApplicationTag, isLocked);
    }

    #endregion

    #region RaiseEvent
    internal override InvokeResult RaiseEvent(String eventName, Object[] parameters)
    {
      MulticastDelegate o;

      switch(eventName)
      {
        case "ProcessImageChanged":
          o = _processImageChanged;
          break;
        default:
          // Names other than ProcessImageChanged return null.
          return null;
      }

      return DoRaiseEvent(o, parameters);
    }
    #endregion
    #region EventsIsRegisted
    protected override Boolean EventsIsRegisted()
    {
      return _processImageChanged != null;
    }
    #endregion
  }
}
