/*
 * Acts locally for a remote network-data object. Each INetworkData property and method is passed
 * by its name as a string to the RemoteProxyBase invocation helpers, and the two change events are
 * kept in local delegate fields. Subscribing calls CheckKeepAlive, and emptying a handler list
 * calls CheckAllowCollection, both under one lock. When the base class delivers an incoming event,
 * RaiseEvent picks the matching field by name and passes it to DoRaiseEvent.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm.Network;
using Cynorix;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class NetworkDataRemoteProxy: RemoteProxyBase, INetworkData
  {                
    /// <summary>
    /// Guards both handler fields during add and remove, so that each += or -= and its keep-alive
    /// or collection check happen as one step. RaiseEvent and EventsIsRegisted read the fields
    /// without taking it.
    /// </summary>
    private readonly Object _eventHandlerLock = new Object();
    private AddressInfoChangedEventHandler      _addressInfoChanged;
    private NetworkDataInfoChangedEventHandler  _networkDataInfoChanged;
    
    public NetworkDataRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {

    }

    #region Events
    event AddressInfoChangedEventHandler INetworkData.AddressInfoChanged
    {
      add
      {
        lock(_eventHandlerLock)
        {
          _addressInfoChanged += value;
          CheckKeepAlive();
        }
      }
      remove
      {
        lock(_eventHandlerLock)
        {
          _addressInfoChanged -= value;

          // Only the removal that empties this list calls CheckAllowCollection: with two handlers,
          // the first removal leaves one and skips it. This runs even while NetworkDataInfoChanged
          // still has handlers, and it runs again when an unknown handler is removed from an
          // already empty list.
          if(_addressInfoChanged == null)
            CheckAllowCollection();
        }
      }
    }

    event NetworkDataInfoChangedEventHandler INetworkData.NetworkDataInfoChanged
    {
      add
      {
        lock(_eventHandlerLock)
        {
          _networkDataInfoChanged += value;
          CheckKeepAlive();
        }
      }
      remove
      {
        lock(_eventHandlerLock)
        {
          _networkDataInfoChanged -= value;

          if(_networkDataInfoChanged == null)
            CheckAllowCollection();
        }
      }
    }
    #endregion
    #region Properties
    CynorixList<BusCategory> INetworkData.ActiveProtocols
    {
      get
      {
        return InvokePropertyGet<CynorixList<Cynorix.BusCategory>>("ActiveProtocols");
      }
      set
      {
        InvokePropertySet("ActiveProtocols", value);
      }
    }
    #endregion
    #region Methods
    AddressInfo INetworkData.GetAddressInfo(Guid protocolId)
    {
      return InvokeSynchroneousMethod<Cynorix.Dtm.Network.AddressInfo, Guid>("GetAddressInfo", protocolId);
    }

    void INetworkData.SetAddressInfo(AddressInfo deviceAddresses)
    {
      InvokeSynchroneousMethodVoid("SetAddressInfo", deviceAddresses);
    }

    NetworkDataInfo INetworkData.GetNetworkDataInfo(Guid protocolId)
    {
      return InvokeSynchroneousMethod<Cynorix.Dtm.Network.NetworkDataInfo, Guid>("GetNetworkDataInfo", protocolId);
    }

    void INetworkData.SetNetworkData(NetworkData networkData)
    {
      InvokeSynchroneousMethodVoid("SetNetworkData", networkData);
    }
    #endregion
    #region RaiseEvent
    internal override InvokeResult RaiseEvent(String eventName, Object[] parameters)
    {
      // The field is copied once into this local, so a handler removed on another thread after
      // this read is still invoked for this event.
      MulticastDelegate o;

      switch(eventName)
      {
        case "AddressInfoChanged":
          o = _addressInfoChanged;
          break;
        case "NetworkDataInfoChanged":
          o = _networkDataInfoChanged;
          break;
        default:
          // Unknown event names return null instead of throwing, so each new event needs a case
          // here whose string matches its name.
          return null;
      }

      return DoRaiseEvent(o, parameters);
    }
    #endregion
    #region EventsIsRegisted
    protected override Boolean EventsIsRegisted()
    {
      return _addressInfoChanged != null ||
             _networkDataInfoChanged != null;
    }
    #endregion
  }
}
