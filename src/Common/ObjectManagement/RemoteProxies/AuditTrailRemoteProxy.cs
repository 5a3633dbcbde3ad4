/*
 * Forwards IAuditTrail.Notify to the remote object as a synchronous void call, passing the
 * notification list, description and online flag in declared order.
 */
using Cynorix.Dtm.Ui;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class AuditTrailRemoteProxy : RemoteProxyBase, Cynorix.Frame.IAuditTrail
    {
        public AuditTrailRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        void Cynorix.Frame.IAuditTrail.Notify(CynorixList<Cynorix.Frame.AuditTrail.AuditTrailNotification> auditTrailNotifications, string description, bool isOnlineNotification)
        {
            // The string names the remote method; the arguments are sent positionally.
            InvokeSynchroneousMethodVoid("Notify", auditTrailNotifications, description, isOnlineNotification);
        }
    }
}
