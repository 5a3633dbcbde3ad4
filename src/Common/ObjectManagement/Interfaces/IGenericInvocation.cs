/*
 * Contract for calling a method on an object known only by its reference, with wrapped arguments,
 * and for disposing that object.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.Interfaces
{
    using System.Collections.Generic;
    using Cynorix.ClrExtension.Common.Messages;

    internal interface IGenericInvocation
    {
        InvokeResult InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers);

        void InvokeDispose(ObjectReference target);
    }
}
