using System.Collections.Generic;

namespace Cynorix.ClrExtension.Common.Messages.PassThroughInvocation
{
    /// <summary>
    /// The result of a call handed on to a third side, with the proxies made for the objects it returned.
    /// </summary>
    internal class PassThroughResult
    {
        public PassThroughResult(InvokeResult result, IEnumerable<IntermediateProxyInfo> intermediateProxies)
        {
            this.Result = result;
            this.IntermediateProxies = new List<IntermediateProxyInfo>(intermediateProxies);
        }

        public InvokeResult Result { get; private set; }

        public List<IntermediateProxyInfo> IntermediateProxies { get; private set; }
    }

    internal class IntermediateProxyInfo
    {
        public IntermediateProxyInfo(ObjectReference objectReference, object remoteProxy)
        {
            this.ObjectReference = objectReference;
            this.RemoteProxy = remoteProxy;
        }

        public ObjectReference ObjectReference { get; private set; }

        public object RemoteProxy { get; private set; }
    }
}
