/*
 * Contract for the table that maps ObjectReference values to objects. It registers local objects,
 * looks up objects and proxies for remote references, removes entries, and wraps arguments into
 * ParameterCarrier values. It also exposes the local invocation path and tracks pending async
 * calls.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.Interfaces
{
    using System.Collections.ObjectModel;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement;
    using RemoteProxies;

    internal interface IManagedObjectTable
    {
        ObjectReference AddLocalObject<TInterface>(TInterface localObject);

        TInterface GetObject<TInterface>(ObjectReference objectReference);

        void RemoveObject(ObjectReference reference);

        object GetOrAddRemoteObject(ObjectReference reference);

        ParameterCarrier WrapArgument<TArgumentType>(TArgumentType argument);

        IGenericInvocation LocalInvocation { get; }

        ReadOnlyCollection<ManagedObject> GetAllObjects();

        /// <summary>
        /// KeepAlive and AllowCollection take the object itself, not its ObjectReference.
        /// </summary>
        void KeepAlive(object o);

        void AllowCollection(object o);

        void AddAsyncCall(AsyncResultRemoteProxy asyncResult);

        void RemoveAsyncCall(AsyncResultRemoteProxy asyncResult);
    }
}
