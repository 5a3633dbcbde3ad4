/*
 * Passes IPhysicalTopology's connection operations (add, move, remove and list) by name to the
 * remote object through the base class async helpers. Each operation is a begin/end pair with no
 * cancel method, and the class holds no fields or events of its own.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class PhysicalTopologyRemoteProxy: RemoteProxyBase, IPhysicalTopology 
  {
    public PhysicalTopologyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {
    }

    #region IPhysicalTopology Members

    IAsyncResult IPhysicalTopology.BeginAddConnection(Connection newConnection, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginAddConnection", newConnection, callback, asyncState);
    }

    void IPhysicalTopology.EndAddConnection(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndAddConnection", asyncResult);
    }

    IAsyncResult IPhysicalTopology.BeginMoveConnection(Connection oldConnection, Connection newConnection, AsyncCallback callback, object asyncState)
    {
      // The two Connection arguments are given explicit type arguments; the other begin calls pass
      // one argument and use inference.
      return InvokeBeginAsyncMethod<Connection, Connection>("BeginMoveConnection", oldConnection, newConnection, callback, asyncState);
    }

    void IPhysicalTopology.EndMoveConnection(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndMoveConnection", asyncResult);
    }

    IAsyncResult IPhysicalTopology.BeginRemoveConnection(Connection oldConnection, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginRemoveConnection", oldConnection, callback, asyncState);
    }

    void IPhysicalTopology.EndRemoveConnection(IAsyncResult asyncResult)
    {
      InvokeEndAsyncMethodVoid("EndRemoveConnection", asyncResult);
    }

    IAsyncResult IPhysicalTopology.BeginGetConnections(Cynorix.Frame.TopologyNode device, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginGetConnections", device, callback, asyncState);
    }

    /// <summary>
    /// Returns the connection list that the base helper produces for the IAsyncResult from
    /// BeginGetConnections.
    /// </summary>
    Cynorix.CynorixList<Connection> IPhysicalTopology.EndGetConnections(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<CynorixList<Cynorix.Frame.Connection>>("EndGetConnections", asyncResult);
    }

    #endregion
  }
}
