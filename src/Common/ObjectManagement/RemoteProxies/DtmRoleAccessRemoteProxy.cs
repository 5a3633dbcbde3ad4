using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.IO;
using Cynorix.Dtm.Network;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The DtmRoleAccess Remote Proxy is the proxy for the IDtmRoleAccess interface located in the client process (CYNORIX 2.0 type side, user side, CynorixTest team side).
    /// </summary>
    // ReSharper disable once ClassNeverInstantiated.Local
    internal class DtmRoleAccessRemoteProxy : RemoteProxyBase, IDtmRoleAccess
    {
        /// <summary>
        /// Holds no state of its own. Every property read below is a fresh remote property get by
        /// name, so nothing is cached and each access costs a round trip.
        /// </summary>
        public DtmRoleAccessRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation) : base(
            objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Explicit implementation, so disposal is reachable only through IDisposable or
        /// IDtmRoleAccess, not through the proxy type.
        /// </summary>
        void IDisposable.Dispose()
        {
            // Forwarded synchronously by member name. The string must stay equal to the interface
            // member name, as must every name string in these proxies.
            InvokeSynchroneousMethodVoid("Dispose");
        }

        #endregion

        #region Implementation of IDtmRoleAccess

        // ReSharper disable once UnusedMember.Local
        IDeviceData IDtmRoleAccess.DeviceData { get { return InvokePropertyGet<IDeviceData>("DeviceData"); } }

        // ReSharper disable once UnusedMember.Local
        IInstanceData IDtmRoleAccess.InstanceData { get { return InvokePropertyGet<IInstanceData>("InstanceData"); } }

        // ReSharper disable once UnusedMember.Local
        IFunction IDtmRoleAccess.Functions { get { return InvokePropertyGet<IFunction>("Functions"); } }

        // ReSharper disable once UnusedMember.Local
        ICommandFunction IDtmRoleAccess.CommandFunction { get { return InvokePropertyGet<ICommandFunction>("CommandFunction"); } }

        // ReSharper disable once UnusedMember.Local
        INetworkData IDtmRoleAccess.NetworkData { get { return InvokePropertyGet<INetworkData>("NetworkData"); } }

        // ReSharper disable once UnusedMember.Local
        IProcessData IDtmRoleAccess.ProcessData { get { return InvokePropertyGet<IProcessData>("ProcessData"); } }

        // ReSharper disable once UnusedMember.Local
        IComparison IDtmRoleAccess.Comparison { get { return InvokePropertyGet<IComparison>("Comparison"); } }

        // ReSharper disable once UnusedMember.Local
        IReporting IDtmRoleAccess.Reporting { get { return InvokePropertyGet<IReporting>("Reporting"); } }

        #endregion
    }
}
