/*
 * Counterpart of PassThroughResultBuilder. It reads the IntermediateProxyInfo entries of a
 * PassThroughResult and registers each carried proxy object in the object table under its
 * ObjectReference.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.PassThroughInvocation
{
    using System.Collections.Generic;
    using Messages.PassThroughInvocation;

    internal class PassThroughResultHandler
    {
        private readonly ManagedObjectTable _mot;

        public PassThroughResultHandler(ManagedObjectTable mot)
        {
            _mot = mot;
        }

        public void Hanlde(PassThroughResult passThroughResult)
        {
            RegistIntermediateProixes(passThroughResult.IntermediateProxies);
        }

        private void RegistIntermediateProixes(IEnumerable<IntermediateProxyInfo> referenceParameters)
        {
            // A null list registers nothing.
            if (referenceParameters != null)
            {
                foreach (var parameter in referenceParameters)
                {
                    RegistIntermediateProixy(parameter);
                }
            }
        }

        private void RegistIntermediateProixy(IntermediateProxyInfo returnValue)
        {
            // Entries without a proxy object are skipped.
            if (returnValue.RemoteProxy != null)
            {
                _mot.AddLocalObject(returnValue.RemoteProxy, returnValue.ObjectReference);
            }
        }
    }
}
