using Cynorix.Communication;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Proxy for the remote calls to <see cref="IScanning"/>.
    /// </summary>
    internal class ScanningRemoteProxy : RemoteProxyBase, IScanning
    {
        /// <summary>
        /// Constructor of the remote proxy class.
        /// </summary>
        /// <param name="objectReference">
        /// Can be used to get information about the reference to a remote object,
        /// e.g. is the remote object a delegate or a interface instance and some more.
        /// </param>
        /// <param name="managedObjectTable">
        /// Represents a table to manage object references.
        /// Objects receives an unique object id when they will be remoted to the client.
        /// </param>
        /// <param name="remoteInvocation">
        /// Interface to invoke a method on a remote client. If e.g. the client 
        /// requests a method call on the remote ScanningProxy object the 
        /// proxy transmits the request to the DTM via <paramref name="remoteInvocation"/>.
        /// </param>
        public ScanningRemoteProxy(
            ObjectReference objectReference,
            IManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region IScanning Members

        /// <summary>
        /// Method to execute a scan request by the given parameters.
        /// </summary>
        /// <param name="request">
        /// Includes specific commands and information about the scan.
        /// </param>
        /// <param name="progress">
        /// The object represents a callback method for progress information transfer
        /// while the method is in progress.
        /// </param>
        /// <param name="callback">
        /// Method to indicate that the methods has finished.
        /// This method will be called inside a thread from the system thread pool. The
        /// callback method gets the same <see cref="System.IAsyncResult"/> object, which is  
        /// also returned from the invoked method. 
        /// </param>
        /// <param name="asyncState">
        /// User-defined parameter object, which can be used in the callback method.
        /// </param>
        /// <returns>
        /// Returns an IAsyncResult to allow asynchronous coding style.
        /// </returns>
        System.IAsyncResult IScanning.BeginScanRequest(
            ScanRequest request,
            ProgressCallback<Cynorix.CynorixList<Cynorix.Dtm.DeviceScanInfo>> progress,
            System.AsyncCallback callback,
            object asyncState)
        {
            return InvokeBeginAsyncMethod<Cynorix.CynorixList<Cynorix.Dtm.DeviceScanInfo>, ScanRequest>("BeginScanRequest",
                request,
                progress,
                callback,
                asyncState);
        }

        /// <summary>
        /// Tries to cancel the execution of <see cref="IScanning.BeginScanRequest"/>.
        /// </summary>
        /// <param name="asyncResult">
        /// Async result returned from <see cref="IScanning.BeginScanRequest"/>.
        /// </param>
        void IScanning.CancelScanRequest(System.IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelScanRequest", asyncResult);
        }

        /// <summary>
        /// Method to finish <see cref="IScanning.BeginScanRequest"/> execution.
        /// </summary>
        /// <param name="asyncResult">
        /// IAsyncResult object which was returned from <see cref="IScanning.BeginScanRequest"/> method.
        /// </param>
        /// <returns>
        /// Returns the list of information objects depending from the command of the request.
        /// It can contain scanResult and requestMessages.
        /// </returns>
        Cynorix.CynorixList<Cynorix.Dtm.DeviceScanInfo> IScanning.EndScanRequest(System.IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<Cynorix.CynorixList<Cynorix.Dtm.DeviceScanInfo>>("EndScanRequest",
                asyncResult);
        }

        #endregion
    }
}
