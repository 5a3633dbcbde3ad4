/*
 * Passes INetworkInfoValidation's begin, cancel and end validation calls by name to the remote
 * object through the base class async helpers, and keeps no state of its own.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm;
using Cynorix.Dtm.Network;
using Cynorix;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class NetworkInfoValidationRemoteProxy: RemoteProxyBase, INetworkInfoValidation
  {
    public NetworkInfoValidationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {

    }

    #region INetworkInfoValidation Members

    System.IAsyncResult INetworkInfoValidation.BeginValidateNetworkInfo(NetworkDataInfo networkInfo, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<NetworkDataInfo>("BeginValidateNetworkInfo", networkInfo, progress, callback, asyncState);
    }

    void INetworkInfoValidation.CancelValidateNetworkInfo(System.IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelValidateNetworkInfo", asyncResult);
    }

    /// <summary>
    /// Takes the IAsyncResult that BeginValidateNetworkInfo returned; the bool result type is
    /// passed to the base helper as its type argument.
    /// </summary>
    bool INetworkInfoValidation.EndValidateNetworkInfo(System.IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<bool>("EndValidateNetworkInfo", asyncResult);
    }

    #endregion
  }
}
