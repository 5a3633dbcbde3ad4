using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Remote call back proxy for <see cref="Cynorix.Dtm.Functions.IStaticFunctionInformation"/> interface.
    /// </summary>
    internal class StaticFunctionInformationRemoteProxy : RemoteProxyBase, IStaticFunctionInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StaticFunctionInformationRemoteProxy"/> class.
        /// </summary>
        /// <param name="objectReference">
        /// Can be used to get information about the reference to a remote object
        /// e.g. is the remote object a delegate or an interface instance.
        /// </param>
        /// <param name="managedObjectTable">
        /// Represents a table to manage object references.
        /// Objects receives an unique object id when transmitted/remoted to the client.
        /// </param>
        /// <param name="remoteInvocation">
        /// Interface to invoke remote methods, e.g. if the client 
        /// requests a method call on the remote StaticFunctionInformationRemoteProxy object the 
        /// proxy transmits the request to the client via remoteInvocation.
        /// </param>
        public StaticFunctionInformationRemoteProxy(
            ObjectReference objectReference,
            IManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region IStaticFunctionInformation implementation
        /// <summary>
        /// Gives feedback about static functions associated with an element identified by given <paramref name="type"/>.
        /// </summary>
        /// <param name="type">
        /// A <see cref="TypeInfo"/> object which identifies a device or communication port-type. 
        /// </param>
        /// <returns>
        /// Returns a list of function ids with name and description.
        /// </returns>
        StaticFunctionInfo IStaticFunctionInformation.GetStaticFunctions(TypeInfo type)
        {
            return InvokeSynchroneousMethod<StaticFunctionInfo, TypeInfo>(
                "GetStaticFunctions", type);
        }
        #endregion
    }
}
