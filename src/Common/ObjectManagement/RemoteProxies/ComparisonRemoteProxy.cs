/*
 * Proxy for a remote IComparison offering two asynchronous comparisons, one against a supplied
 * dataset and one against device data. Each is forwarded as a Begin/Cancel/End trio through the
 * RemoteProxyBase helpers, and both End calls return a ComparisonResult.
 */
using Cynorix.Dtm;
using Cynorix.Dtm.Comparison;
using Cynorix.Frame.Storage;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using System;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ComparisonRemoteProxy : RemoteProxyBase, IComparison
    {
        public ComparisonRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        #region IComparison Members

        IAsyncResult IComparison.BeginInstanceDataCompare(IDataset datasetToCompare, Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // The dataset is the one payload argument, so a single type argument is given.
            return InvokeBeginAsyncMethod<IDataset>("BeginInstanceDataCompare", datasetToCompare, progress, callback, asyncState);
        }

        void IComparison.CancelInstanceDataCompare(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelInstanceDataCompare", asyncResult);
        }

        ComparisonResult IComparison.EndInstanceDataCompare(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<ComparisonResult>("EndInstanceDataCompare", asyncResult);
        }

        IAsyncResult IComparison.BeginDeviceDataCompare(Cynorix.ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // Device comparison sends no payload, so the non-generic helper is called.
            return InvokeBeginAsyncMethod("BeginDeviceDataCompare", progress, callback, asyncState);
        }

        void IComparison.CancelDeviceDataCompare(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelDeviceDataCompare", asyncResult);
        }

        ComparisonResult IComparison.EndDeviceDataCompare(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<ComparisonResult>("EndDeviceDataCompare", asyncResult);
        }

        #endregion
    }
}
