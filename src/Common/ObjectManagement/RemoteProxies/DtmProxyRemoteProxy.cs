/*
 * Stands in for a remote DTM proxy object, turning each IDtmProxy property into a remote property
 * read and GetDtmProxyRoleAccess into a synchronous remote call keyed by role id. Most results are
 * interface types for device, instance, network and process data, ports, comparison, reporting and
 * messaging. Nothing is cached, so every access makes a new round trip. Dispose releases the proxy
 * through DisposeRemoteProxy rather than forwarding a remote Dispose call.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmProxyRemoteProxy : RemoteProxyBase, IDtmProxy
    {
        public DtmProxyRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }


        Guid IDtmProxy.DtmSystemTag
        {
            get
            {
                return InvokePropertyGet<Guid>("DtmSystemTag");
            }
        }

        string IDtmProxy.DtmSystemGuiLabel
        {
            get
            {
                return InvokePropertyGet<string>("DtmSystemGuiLabel");
            }
        }

        TypeInfo IDtmProxy.DtmType
        {
            get
            {
                return InvokePropertyGet<TypeInfo>("DtmType");
            }
        }

        Dtm.DataAccess.IInstanceData IDtmProxy.InstanceData
        {
            get
            {
                return InvokePropertyGet<Dtm.DataAccess.IInstanceData>("InstanceData");
            }
        }

        Dtm.DataAccess.IDeviceData IDtmProxy.DeviceData
        {
            get
            {
                return InvokePropertyGet<Dtm.DataAccess.IDeviceData>("DeviceData");
            }
        }

        Dtm.Network.INetworkData IDtmProxy.NetworkData
        {
            get
            {
                return InvokePropertyGet<Dtm.Network.INetworkData>("NetworkData");
            }
        }

        Dtm.IO.IProcessData IDtmProxy.ProcessData
        {
            get
            {
                return InvokePropertyGet<Dtm.IO.IProcessData>("ProcessData");
            }
        }

        IHardwareInformation IDtmProxy.HardwareInformation
        {
            get
            {
                return InvokePropertyGet<IHardwareInformation>("HardwareInformation");
            }
        }

        IComparison IDtmProxy.Comparison
        {
            get
            {
                return InvokePropertyGet<IComparison>("Comparison");
            }
        }

        IReporting IDtmProxy.Reporting
        {
            get
            {
                return InvokePropertyGet<IReporting>("Reporting");
            }
        }

        Dtm.Network.IPorts IDtmProxy.Ports
        {
            get
            {
                return InvokePropertyGet<Dtm.Network.IPorts>("Ports");
            }
        }

        IDtmMessaging IDtmProxy.DtmMessaging
        {
            get
            {
                return InvokePropertyGet<IDtmMessaging>("DtmMessaging");
            }
        }

        /// <summary>
        /// DisposeRemoteProxy is a base-class helper; no remote Dispose call is made from this
        /// class, unlike the role-access proxy.
        /// </summary>
        void IDisposable.Dispose()
        {
            DisposeRemoteProxy();
        }

        IDtmProxyRoleAccess IDtmProxy.GetDtmProxyRoleAccess(Guid roleId)
        {
            // Each call is a new remote request; the role id is its only argument.
            return InvokeSynchroneousMethod<IDtmProxyRoleAccess, Guid>("GetDtmProxyRoleAccess", roleId);
        }
    }
}
