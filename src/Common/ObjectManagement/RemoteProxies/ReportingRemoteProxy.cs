using System;

using Cynorix.Dtm;
using System.Diagnostics.CodeAnalysis;
using Cynorix.Communication;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Reporting;
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The ReportingRemoteProxy is a remote proxy for the IReporting interface.
    /// </summary>
    internal class ReportingRemoteProxy : RemoteProxyBase, IReporting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportingRemoteProxy"/> class.
        /// </summary>
        /// <param name="objectReference">
        /// Can be used to get information about the reference to a remote object
        /// e.g. is the remote object a delegate or an interface instance.
        /// </param>
        /// <param name="managedObjectTable">
        /// Represents a table to manage object references.
        /// Objects receives an unique object id when remoting to the client.
        /// </param>
        /// <param name="remoteInvocation">
        /// Interface to invoke remote methods e.g. if the client requests a method call on the
        /// remote IReporting proxy the proxy transmit the request to the client (this DTM) via remoteInvocation.
        /// </param>
        public ReportingRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region IReporting implementation

        ReportInfo IReporting.Reports =>
            InvokePropertyGet<ReportInfo>("Reports");

        IAsyncResult IReporting.BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<int, Uri>("BeginGenerateReport", reportId, directoryPath, progress, callback, asyncState);
        }

        void IReporting.CancelGenerateReport(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelGenerateReport", asyncResult);
        }

        string IReporting.EndGenerateReport(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<string>("EndGenerateReport", asyncResult);
        }

        #endregion
    }
}
