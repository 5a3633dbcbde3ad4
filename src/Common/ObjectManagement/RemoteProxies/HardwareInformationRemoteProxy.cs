/*
 * Proxies a remote IHardwareInformation that offers one hardware scan in the Begin/Cancel/End
 * pattern. Each call is forwarded by name, and the cancel and end calls take the IAsyncResult that
 * BeginHardwareScan returned.
 */
using System;

using Cynorix;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class HardwareInformationRemoteProxy : RemoteProxyBase, IHardwareInformation
	{
        public HardwareInformationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            :base (objectReference, managedObjectTable, remoteInvocation)
        {
        }
        #region IHardwareInformation Members
    
        IAsyncResult IHardwareInformation.BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Only the protocol id's type is a type argument; the non-generic progress callback
            // goes along with the async callback and state.
            return InvokeBeginAsyncMethod<Guid>("BeginHardwareScan", protocolId, progress, callback, asyncState);
        }

        void IHardwareInformation.CancelHardwareScan(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelHardwareScan", asyncResult);
        }

        DeviceScanInfo IHardwareInformation.EndHardwareScan(IAsyncResult asyncResult)
        {
            // Returns the DeviceScanInfo for the scan started by the matching Begin call.
            return InvokeEndAsyncMethod<DeviceScanInfo>("EndHardwareScan", asyncResult);
        }
        #endregion
	}
}
