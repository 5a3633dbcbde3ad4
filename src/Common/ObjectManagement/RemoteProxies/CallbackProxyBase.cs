/*
 * Base for proxies that wrap a remote callback as a local delegate: subclasses build the delegate
 * in CreateDelegate and route its calls to the helpers here, each of which sends a MethodReference
 * of type Callback, with no method name, against this proxy's ObjectReference.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal abstract class CallbackProxyBase : RemoteProxyBase
    {
        protected CallbackProxyBase(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        public abstract System.Delegate CreateDelegate();

        protected void InvokeCallbackVoid<TArg>(TArg arg)
        {
            // The one argument is wrapped by the managed object table into a ParameterCarrier
            // before sending.
            ParameterCarrier[] parameters = new[] { ManagedObjectTable.WrapArgument(arg) };
            // The type list holds the assembly-qualified name of TArg, the static generic type,
            // rather than the runtime type of arg.
            var methodReference = new MethodReference(
                MethodType.Callback,
                null,
                new[]{typeof(TArg).AssemblyQualifiedName});
            RemoteInvocation.InvokeMethod(ObjectReference, methodReference, parameters);
        }

        protected void InvokeCallbackVoid()
        {
            var methodReference = new MethodReference(
                MethodType.Callback,
                null,
                null);
            RemoteInvocation.InvokeMethod(ObjectReference, methodReference, null);
        }
        
        protected TResult InvokeCallback<TResult>()
        {
            var methodReference = new MethodReference(
                MethodType.Callback,
                null,
                null);
            // The returned value is converted to TResult by ProcessReturnValue.
            InvokeResult result = RemoteInvocation.InvokeMethod(ObjectReference, methodReference, null);

            return ProcessReturnValue<TResult>(result.ReturnValue);
        }
    }
}
