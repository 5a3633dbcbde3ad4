/*
 * Passes IPorts' port-info request by name to the remote object as a begin/end pair through the
 * base class async helpers, without cancel support or state of its own.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm.Network;
using Cynorix;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class PortsRemoteProxy: RemoteProxyBase, IPorts
  {  
    public PortsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {

    }

    #region Methods
    IAsyncResult IPorts.BeginGetPortInfo(AsyncCallback callback, Object asyncState)
    {
      return InvokeBeginAsyncMethod("BeginGetPortInfo", callback, asyncState);
    }

    PortInfo IPorts.EndGetPortInfo(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<Cynorix.Dtm.Network.PortInfo>("EndGetPortInfo", asyncResult);
    }
    #endregion
  }
}
