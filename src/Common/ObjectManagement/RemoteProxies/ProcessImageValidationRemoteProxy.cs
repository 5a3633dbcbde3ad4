/*
 * Passes IProcessImageValidation's begin, cancel and end validation calls by name to the remote
 * object through the base class async helpers, and keeps no state of its own.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.Dtm.ProcessImage;
using Cynorix.Frame;
using Cynorix;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class ProcessImageValidationRemoteProxy: RemoteProxyBase, IProcessImageValidation
  {
    public ProcessImageValidationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {

    }

    #region IProcessImageValidation Members

    IAsyncResult IProcessImageValidation.BeginValidateProcessImage(ProcessImageInfo processImageInfo, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
      return InvokeBeginAsyncMethod<ProcessImageInfo>("BeginValidateProcessImage", processImageInfo, progress, callback, asyncState);
    }

    void IProcessImageValidation.CancelValidateProcessImage(IAsyncResult asyncResult)
    {
      InvokeCancelAsyncMethod("CancelValidateProcessImage", asyncResult);
    }

    /// <summary>
    /// Takes the IAsyncResult from BeginValidateProcessImage and returns the bool the base helper
    /// produces for it.
    /// </summary>
    bool IProcessImageValidation.EndValidateProcessImage(IAsyncResult asyncResult)
    {
      return InvokeEndAsyncMethod<bool>("EndValidateProcessImage", asyncResult);
    }

    #endregion
  }
}
