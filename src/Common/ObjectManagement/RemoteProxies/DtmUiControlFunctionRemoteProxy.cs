using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The DtmUiControlFunction Remote Proxy is the proxy for the IDtmUiControlFunction interface located in the client process (CYNORIX 2.0 type side, user side, CynorixTest team side).
    /// It is used to receive all invocations of the IDtmUiControlFunction interface to forward it to the CLR side (the server of the pipe).
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DtmUiControlFunctionRemoteProxy : DtmUiFunctionRemoteProxy, IDtmUiControlFunction
    {
        public DtmUiControlFunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region IDtmUiControlFunction Members

        /// <summary>
        /// Declared as object by the interface, but the remote call is made expecting an
        /// IUiControl.
        /// </summary>
        public object CreateControl()
        {
            return InvokeSynchroneousMethod<IUiControl>("CreateControl");
        }

        /// <summary>
        /// Synchronous and void. The call is sent without waiting for any result value.
        /// </summary>
        public void ControlLoaded()
        {
            InvokeSynchroneousMethodVoid("ControlLoaded");
        }
        #endregion
    }
}
