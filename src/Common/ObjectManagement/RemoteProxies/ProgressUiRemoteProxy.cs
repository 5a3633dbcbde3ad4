/*
 * Passes progress updates by name as synchronous calls to a remote progress UI, and ends the proxy
 * through DisposeRemoteProxy.
 */
using System;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
  internal class ProgressUiRemoteProxy: RemoteProxyBase, Cynorix.Frame.Ui.IProgressUi, IDisposable
  {    
    public ProgressUiRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
      : base (objectReference, managedObjectTable, remoteInvocation)
    {

    }

    #region Methods
    void Cynorix.Frame.Ui.IProgressUi.UpdateProgress(Cynorix.ProgressInfo progressInfo)
    {
      InvokeSynchroneousMethodVoid("UpdateProgress", progressInfo);
    }

    /// <summary>
    /// Because this is an explicit implementation, it runs only through an IDisposable reference or
    /// a using statement.
    /// </summary>
    void IDisposable.Dispose()
    {      
      DisposeRemoteProxy();
    }  
    #endregion
  }
}
