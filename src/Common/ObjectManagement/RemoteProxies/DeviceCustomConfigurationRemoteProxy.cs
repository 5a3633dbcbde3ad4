/*
 * Presents a remote custom-configuration object as IDeviceCustomConfiguration, implementing its
 * ICustomConfiguration members through the Begin/End asynchronous pattern. Each Begin call
 * forwards its arguments, callback and state to a base helper and returns the IAsyncResult it gets
 * back. The matching End call must be given that same result to collect the outcome.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.AccessControl;
using Cynorix.Dtm.DataAccess;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DeviceCustomConfigurationRemoteProxy : RemoteProxyBase, IDeviceCustomConfiguration
    {
        public DeviceCustomConfigurationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }


        IAsyncResult ICustomConfiguration.BeginGetAllDataInfo(AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginGetAllDataInfo", callback, asyncState);
        }

        DataInfo ICustomConfiguration.EndGetAllDataInfo(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<DataInfo>("EndGetAllDataInfo", asyncResult);
        }

        /// <summary>
        /// The list of accessible item ids travels as the single request argument, ahead of the
        /// callback and state.
        /// </summary>
        IAsyncResult ICustomConfiguration.BeginEnableParameters(CynorixList<IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginEnableParameters", accessibleDataItemIds, callback, asyncState);
        }

        void ICustomConfiguration.EndEnableParameters(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndEnableParameters", asyncResult);
        }
    }
}
