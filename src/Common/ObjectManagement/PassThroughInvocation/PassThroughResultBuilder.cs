/*
 * Turns an InvokeResult into a PassThroughResult by attaching an IntermediateProxyInfo for every
 * returned value that is an object reference. The return value is checked first, then each by-ref
 * parameter in order. For each match, the object table supplies a proxy object, which is paired
 * with its reference. For example, a return value carrying a reference plus two by-ref values, one
 * of them a reference, yields two entries.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.PassThroughInvocation
{
    using System;
    using System.Collections.Generic;
    using Messages;
    using Messages.PassThroughInvocation;
    using RemoteProxies;

    internal class PassThroughResultBuilder
    {
        private readonly ManagedObjectTable _mot;
        private readonly List<IntermediateProxyInfo> _proxies;

        public PassThroughResultBuilder(ManagedObjectTable mot)
        {
            _mot = mot;
            _proxies = new List<IntermediateProxyInfo>();
        }

        public PassThroughResult Build(InvokeResult invokeResult)
        {
            HandleReturnValue(invokeResult.ReturnValue);
            HandleReferenceParameters(invokeResult.ByRefParameters);

            var res = new PassThroughResult(invokeResult, _proxies);
            _proxies.Clear();

            return res;
        }

        /// <summary>
        /// A null carrier yields false, so missing return values and null by-ref entries need no
        /// null check further up.
        /// </summary>
        private static bool NeedIntermediateProxy(ParameterCarrier returnValue)
        {
            // If type of an actual argument is a marshal by object reference type,
            // it is required to be set as a single entity in the same AppDomain. So,
            // the interchange of argument actual type must be an object reference.
            return returnValue != null && returnValue.IsObjectReference;
        }

        private void HandleReturnValue(ParameterCarrier returnValue)
        {
            if (NeedIntermediateProxy(returnValue))
            {
                CreateIntermediateProxy(returnValue);
            }
        }

        /// <summary>
        /// Each by-ref carrier goes through the same test as the return value. A null list adds
        /// nothing.
        /// </summary>
        private void HandleReferenceParameters(IEnumerable<ParameterCarrier> referenceParameters)
        {
            if (referenceParameters != null)
            {
                foreach (var parameter in referenceParameters)
                {
                    HandleReturnValue(parameter);
                }
            }
        }

        /// <summary>
        /// The ObjectReference is resolved once and used both to fetch the proxy and to key the
        /// stored entry, so the two always match.
        /// </summary>
        private void CreateIntermediateProxy(ParameterCarrier returnValue)
        {
            ObjectReference objectReference = returnValue.ResolveObjectReference();
            object proxy = _mot.GetOrAddRemoteObject(objectReference);
            AddIntermediateProxy(objectReference, proxy);
        }

        private void AddIntermediateProxy(ObjectReference objectReference, object proxy)
        {
            _proxies.Add(new IntermediateProxyInfo(objectReference, proxy));
        }
    }
}
