/*
 * Contract for calling a method on a referenced object and getting a PassThroughResult, which
 * carries intermediate proxy entries, plus a matching dispose. The call also takes an
 * IGenericInvocation as callbackInvocation.
 */
namespace Cynorix.ClrExtension
{
    using System.Collections.Generic;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.Messages.PassThroughInvocation;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

    internal interface IPassThroughInvoker
    {
        PassThroughResult PassThroughInvoke(ObjectReference objectReference, MethodReference method,
            IEnumerable<ParameterCarrier> parameterCarriers, IGenericInvocation callbackInvocation);

        void PassThroughDispose(ObjectReference objectReference);
    }
}
