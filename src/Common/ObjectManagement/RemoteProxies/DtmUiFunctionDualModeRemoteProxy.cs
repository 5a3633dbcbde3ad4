using System.Diagnostics.CodeAnalysis;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The DtmUiFunctionDualMode Remote Proxy is the proxy for the IDtmUiFunctionDualMode interface located in the client process (CYNORIX 2.0 type side, user side, CynorixTest team side).
    /// </summary>
    [SuppressMessage(
        "Microsoft.Maintainability",
        "CA1501:AvoidExcessiveInheritance",
        Justification =
            "It is the real hierarchy in CYNORIX2 specification.")]
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DtmUiFunctionDualModeRemoteProxy : DtmUiFunctionNonModalRemoteProxy, IDtmUiFunctionDualMode
    {
        /// <summary>
        /// Adds no members. It exists so that the proxy type implements IDtmUiFunctionDualMode, and
        /// all behaviour, including event handling, is inherited from the non-modal proxy.
        /// </summary>
        public DtmUiFunctionDualModeRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }
    }
}
