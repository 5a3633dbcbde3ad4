using System;
using Cynorix.Communication;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Remote call back proxy for <see cref="Cynorix.Dtm.Functions.IStaticFunction"/> interface
    /// </summary>
    internal class StaticFunctionRemoteProxy : RootRemoteProxy, IStaticFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StaticFunctionRemoteProxy"/> class.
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
        /// Interface to invoke remote methods: if the client 
        /// requests a method call on the remote <see cref="StaticFunctionRemoteProxy"/> object the 
        /// proxy transmits the request to the client via remoteInvocation.
        /// </param>
        public StaticFunctionRemoteProxy(
            ObjectReference objectReference,
            IManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region IStaticFunction implementation
        /// <summary>
        /// Perform an initialization and to inject the network object. 
        /// </summary>
        /// <param name="dtmRootPath">
        /// Path to the application tree root.
        /// </param>
        /// <param name="staticFunctionTag">
        /// This is an object for c# remoting. It is a guid which identified the own call back object.
        /// If the static function implementation is written in C++ this argument will be ignored.
        /// </param>
        /// <param name="trace">
        /// Representative of the trace management at CYNORIXFrame side.
        /// </param>
        /// <param name="traceLevel">
        /// The actual enabled trace level.
        /// </param>
        void IStaticFunction.Init(Guid staticFunctionTag, String dtmRootPath, ITrace trace, TraceEventType traceLevel)
        {
            InvokeSynchroneousMethodVoid<Guid, String, ITrace, TraceEventType>(
                "Init", staticFunctionTag, dtmRootPath, trace, traceLevel);
        }

        /// <summary>
        /// Call to perform a static function by the automation platform.
        /// </summary>
        /// <param name="functionId">
        /// Identifier of the object where the function should be executed.
        /// This function id must have been given in <see cref="IStaticFunctionInformation.GetStaticFunctions"/>. 
        /// </param>
        /// <param name="parameters">
        /// List with function specific arguments. The functions in the list has to be used if 
        /// the context menu entry is generated. Otherwise they can be ignored.
        /// </param>
        /// <param name="progress">
        /// The object represents a callback method for progress information transfer while
        /// the method is in progress.
        /// </param>
        /// <param name="callback">
        /// Method to indicate, that the method has finished.
        /// This method has to be called from synchronization context.
        /// The callback method gets the same <see cref="System.IAsyncResult"/> object, which is
        /// also returned from the invoked method. 
        /// </param>
        /// <param name="asyncState">
        /// User defined parameter object, which can be used in the callback method.
        /// </param>
        /// <returns>
        /// Returns an <see cref="IAsyncResult"/> to allow asynchronous coding style.
        /// </returns>
        IAsyncResult IStaticFunction.BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<int, Cynorix.CynorixList<Cynorix.Dtm.Functions.FunctionArgument>>("BeginExecute", functionId, parameters, progress, callback, asyncState);
        }

        /// <summary>
        /// Tries to cancel the execution of a running StaticFunction.
        /// </summary>
        /// <param name="asyncResult">
        /// <see cref="IAsyncResult"/> object received from <see cref="IStaticFunction.BeginExecute"/>
        /// method. It is used to identify the step which should be cancelled.
        /// </param>
        void IStaticFunction.CancelExecute(IAsyncResult asyncResult)
        {
            InvokeCancelAsyncMethod("CancelExecute", asyncResult);
        }

        /// <summary>
        /// Method to finish a <see cref="IStaticFunction.BeginExecute"/> execution.
        /// </summary>
        /// <param name="asyncResult">
        /// <see cref="IAsyncResult"/> object which was returned from <see cref="IStaticFunction.BeginExecute"/> method.
        /// </param>
        /// <returns>
        /// Returns  the function result.
        /// </returns>
        FunctionResult IStaticFunction.EndExecute(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<FunctionResult>("EndExecute", asyncResult);
        }

        /// <summary>
        /// Should be used to initialize the releasing of a static function and to indicate that no further
        /// static function methods are called.
        /// </summary>
        /// <param name="progress">
        /// Provides progress information for estimation of the release duration.
        /// </param>
        /// <param name="callback">
        /// Method to indicate that the method has finished.
        /// This method has to be called from synchronization context.
        /// The callback method gets the same <see cref="System.IAsyncResult"/> object, which is
        /// also returned from the invoked method. 
        /// </param>
        /// <param name="asyncState">
        /// User defined parameter object, which can be used in the callback method.
        /// </param>
        /// <returns>
        /// Returns an <see cref="IAsyncResult"/> to allow asynchronous coding style.
        /// </returns>
        IAsyncResult IStaticFunction.BeginRelease(
            ProgressCallback progress,
            AsyncCallback callback,
            object asyncState)
        {
            return InvokeBeginAsyncMethod(
                "BeginRelease", progress, callback, asyncState);
        }

        /// <summary>
        /// Method to finish a <see cref="IStaticFunction.BeginRelease"/> execution.
        /// </summary>
        /// <param name="asyncResult">
        /// <see cref="IAsyncResult"/> object which was returned from <see cref="IStaticFunction.BeginRelease"/> method.
        /// </param>
        void IStaticFunction.EndRelease(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndRelease", asyncResult);
        }

        #endregion
    }
}
