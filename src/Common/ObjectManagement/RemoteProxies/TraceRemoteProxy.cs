/*
 * Stands in for a remote Frame.ITrace object. Both TraceEvent overloads forward their arguments,
 * under the name "TraceEvent", to the inherited synchronous void helper.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    using System.Runtime.Serialization;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

    internal class TraceRemoteProxy : RemoteProxyBase, Frame.ITrace
    {
        public TraceRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        { }

        void Frame.ITrace.TraceEvent(Frame.TraceEventType eventType, string classification, string message, params ISerializable[] data)
        {
            // The params array is passed on as a single ISerializable[] argument, and its type
            // appears as the fourth type argument.
            this.InvokeSynchroneousMethodVoid<Frame.TraceEventType, string, string, ISerializable[]>("TraceEvent", eventType, classification, message, data);
        }

        void Frame.ITrace.TraceEvent(Frame.TraceEventType eventType, string classification, string message)
        {
            // Passes three arguments, so this overload is told apart from the other only by its
            // argument list.
            this.InvokeSynchroneousMethodVoid<Frame.TraceEventType, string, string>("TraceEvent", eventType, classification, message);
        }
    }
}
