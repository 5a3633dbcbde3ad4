using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The RootRemoteProxy is a proxy for the first transmitted object.
    /// After the DTM receives an invocation request to create this 
    /// remote proxy it returns the first object 
    /// which was registered 
    /// e.g. <see cref="Cynorix.Dtm.Functions.IStaticFunction"/>
    /// </summary>
    internal abstract class RootRemoteProxy : RemoteProxyBase, IDisposable
    {
        /// <summary>
        /// Constructor of <see cref="RootRemoteProxy"/> class.
        /// </summary>
        /// <param name="objectReference">
        /// Can be used to get information about the reference to a remote object
        /// e.g. is the remote object a delegate or a interface instance.
        /// </param>
        /// <param name="managedObjectTable">
        /// Represents a table to manage object references. 
        /// Objects receives an unique object id when remoting to the client.
        /// </param>
        /// <param name="remoteInvocation">
        /// Interface to invoke remote methods e.g. if the client requests a method call on the 
        /// remote proxy the proxy transmits the request to the client via remoteInvocation.
        /// </param>
        protected RootRemoteProxy(
            ObjectReference objectReference,
            IManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// Releases the remote object and remote proxies.
        /// </summary>
        void IDisposable.Dispose()
        {
            DisposeRemoteProxy();
        }
    }
}
