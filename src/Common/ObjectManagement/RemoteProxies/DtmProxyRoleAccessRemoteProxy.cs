/*
 * Gives access to one role's view of a remote DTM proxy: each property fetches the device,
 * instance, network or process data, comparison or reporting object through a remote property read
 * on every access. Unlike DtmProxyRemoteProxy and DtmInfoBuilderRemoteProxy, Dispose here forwards
 * a synchronous remote Dispose call instead of going through DisposeRemoteProxy, so disposal is
 * itself a remote call.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Network;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmProxyRoleAccessRemoteProxy : RemoteProxyBase, IDtmProxyRoleAccess
    {
        public DtmProxyRoleAccessRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        Dtm.DataAccess.IDeviceData IDtmProxyRoleAccess.DeviceData
        {
            get
            {
                return InvokePropertyGet<Dtm.DataAccess.IDeviceData>("DeviceData");
            }
        }

        Dtm.DataAccess.IInstanceData IDtmProxyRoleAccess.InstanceData
        {
            get
            {
                return InvokePropertyGet<Dtm.DataAccess.IInstanceData>("InstanceData");
            }
        }

        INetworkData IDtmProxyRoleAccess.NetworkData
        {
            get
            {
                return InvokePropertyGet<INetworkData>("NetworkData");
            }
        }

        Dtm.IO.IProcessData IDtmProxyRoleAccess.ProcessData
        {
            get
            {
                return InvokePropertyGet<Dtm.IO.IProcessData>("ProcessData");
            }
        }

        IComparison IDtmProxyRoleAccess.Comparison
        {
            get
            {
                return InvokePropertyGet<IComparison>("Comparison");
            }
        }

        IReporting IDtmProxyRoleAccess.Reporting
        {
            get
            {
                return InvokePropertyGet<IReporting>("Reporting");
            }
        }

        void IDisposable.Dispose()
        {
            // Sent by name as a no-argument remote call; DisposeRemoteProxy is not invoked from
            // here.
            InvokeSynchroneousMethodVoid("Dispose");
        }
    }
}
