using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The DtmUiFunctionModal Remote Proxy is the proxy for the IDtmUiFunctionModal interface located in the client process (CYNORIX 2.0 type side, user side, CynorixTest team side).
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DtmUiFunctionModalRemoteProxy : DtmUiControlFunctionRemoteProxy, IDtmUiFunctionModal
    {
        /// <summary>
        /// Adds no members beyond the control function proxy. Unlike the non-modal proxy it has no
        /// events.
        /// </summary>
        public DtmUiFunctionModalRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(
            objectReference, managedObjectTable, remoteInvocation)
        {
        }
    }
}
