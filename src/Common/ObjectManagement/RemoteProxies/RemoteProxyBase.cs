/*
 * Client-side base for proxies that stand for objects living in another process, forwarding every
 * member access through IGenericInvocation together with the proxy's ObjectReference. Each call
 * builds a MethodReference, using a ParameterAssembler built over the managed object table when
 * there are arguments, then sends it and checks the returned InvokeResult. A carried exception is
 * rethrown locally; a return value is either mapped to a remote proxy through the table or
 * resolved from its carrier. Async begin calls register an AsyncResultRemoteProxy under a fresh
 * Guid before sending, and end and cancel calls name it by that id. A static keep-alive set holds
 * strong references to proxies with connected remote events, filled by CheckKeepAlive and emptied
 * by CheckAllowCollection.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Reflection;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
    using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal;
    using Cynorix.ClrExtension.Exceptions;
    using Cynorix.Communication;

    #endregion

    internal abstract class RemoteProxyBase
    {
        /// <summary>
        /// Shared by every proxy instance and guarded by KeepAliveLock; a proxy held here stays
        /// reachable, so it cannot be garbage-collected even when no caller references it.
        /// </summary>
        private static readonly HashSet<RemoteProxyBase> KeepAliveProxies =
            new HashSet<RemoteProxyBase>();
        /// <summary>
        /// Serialises access to KeepAliveProxies only; the per-instance flags below are read and
        /// written outside this lock.
        /// </summary>
        private static readonly object KeepAliveLock = new object();
#pragma warning disable SA1401
        /// <summary>
        /// Sent as the method name by ConnectRemoteEvents; internal, so the rest of the assembly
        /// can refer to the same string.
        /// </summary>
        internal const string MethodConnectRemoteEvents = "#ConnectRemoteEvents";
#pragma warning restore SA1401
        /// <summary>
        /// True exactly while this instance has been added to KeepAliveProxies by CheckKeepAlive
        /// and not yet removed by CheckAllowCollection.
        /// </summary>
        private bool _keptAlive;
        /// <summary>
        /// Set only after ConnectRemoteEvents returns without throwing and never reset, so the
        /// connect call is sent at most once per proxy even if it later leaves and rejoins the
        /// keep-alive set.
        /// </summary>
        private bool _eventsInited;

        /// <summary>
        /// Only stores the three collaborators; no remote call is made here, and events stay
        /// unconnected until CheckKeepAlive first runs.
        /// </summary>
        protected RemoteProxyBase(
            ObjectReference objectReference,
            IManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation)
        {
            this.ManagedObjectTable = managedObjectTable;
            this.ObjectReference = objectReference;
            this.RemoteInvocation = remoteInvocation;
            _keptAlive = false;
            _eventsInited = false;
        }

        /// <summary>
        /// Table used to wrap outgoing arguments, map returned object references to proxies, and
        /// register or remove async calls.
        /// </summary>
        internal IManagedObjectTable ManagedObjectTable { get; private set; }

        /// <summary>
        /// Identifies the remote target; passed as the first argument of every InvokeMethod and
        /// InvokeDispose call made by this class.
        /// </summary>
        internal ObjectReference ObjectReference { get; private set; }

        /// <summary>
        /// Transport for all remote calls; calls made through it run synchronously and return an
        /// InvokeResult.
        /// </summary>
        internal IGenericInvocation RemoteInvocation { get; private set; }

        /// <summary>
        /// Copies the set into a new list while holding the lock, so callers can enumerate the
        /// result while other threads add or remove proxies.
        /// </summary>
        internal static ReadOnlyCollection<RemoteProxyBase> GetKeepAliveProxies()
        {
            lock (KeepAliveLock)
            {
                return new ReadOnlyCollection<RemoteProxyBase>(new List<RemoteProxyBase>(KeepAliveProxies));
            }
        }

        /// <summary>
        /// Base implementation knows no events and returns null; derived proxies override it to map
        /// an event name onto a handler, typically through DoRaiseEvent.
        /// </summary>
        internal virtual InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            return null;
        }

        /// <summary>
        /// A null handler means no local subscribers and still yields an empty InvokeResult, so the
        /// caller cannot tell it apart from a successful dispatch.
        /// </summary>
        protected static InvokeResult DoRaiseEvent(MulticastDelegate handler, object[] parameters)
        {
            if (handler == null)
            {
                return new InvokeResult();
            }

            // Handlers run one by one in invocation-list order via DynamicInvoke; if one throws,
            // the exception arrives wrapped in TargetInvocationException and the remaining
            // handlers are skipped.
            foreach (var target in handler.GetInvocationList())
            {
                target.DynamicInvoke(parameters);
            }

            return new InvokeResult();
        }

        /// <summary>
        /// Overrides report whether any local handler is still attached; CheckAllowCollection
        /// relies on it, and with this default of false a kept-alive proxy is always released.
        /// </summary>
        protected virtual bool EventsIsRegisted()
        {
            return false;
        }

        /// <summary>
        /// The remote dispose is sent first and the table entry removed afterwards, so if
        /// InvokeDispose throws, the proxy stays registered in the table.
        /// </summary>
        protected void DisposeRemoteProxy()
        {
            this.RemoteInvocation.InvokeDispose(this.ObjectReference);
            this.ManagedObjectTable.RemoveObject(this.ObjectReference);
        }

        /// <summary>
        /// For example, the first call sends the connect request, then adds the proxy and sets
        /// _keptAlive; a second call does nothing. If ConnectRemoteEvents throws, neither flag is
        /// set and nothing is added, so the next call retries the connect.
        /// </summary>
        protected void CheckKeepAlive()
        {
            if (!_keptAlive)
            {
                if (!_eventsInited)
                {
                    this.ConnectRemoteEvents();
                    _eventsInited = true;
                }

                // Adding happens after the connect succeeds, so a failed connect never leaves a
                // proxy pinned in the set.
                lock (KeepAliveLock)
                {
                    KeepAliveProxies.Add(this);
                }

                _keptAlive = true;
            }
        }

        /// <summary>
        /// Does nothing unless the proxy is currently kept alive; it is only released once
        /// EventsIsRegisted reports no remaining handlers. A later CheckKeepAlive re-adds it
        /// without reconnecting, because _eventsInited stays true.
        /// </summary>
        protected void CheckAllowCollection()
        {
            if (!_keptAlive)
            {
                return;
            }

            if (!this.EventsIsRegisted())
            {
                lock (KeepAliveLock)
                {
                    KeepAliveProxies.Remove(this);
                }

                _keptAlive = false;
            }
        }

        /// <summary>
        /// With no arguments, no assembler is needed and null is sent as the parameter array.
        /// </summary>
        protected void InvokeSynchroneousMethodVoid(string methodName)
        {
            var methodReference = new MethodReference(MethodType.Normal, methodName);
            ProcessInvokeResult(this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodReference, null));
        }

        /// <summary>
        /// Each typed overload appends its arguments in declaration order through the assembler,
        /// which is built over the managed object table and supplies both the MethodReference and
        /// the parameter array for the shared private overload.
        /// </summary>
        protected void InvokeSynchroneousMethodVoid<TArg1>(string methodName, TArg1 arg1)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5,
            TArg6 arg6)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5,
            TArg6 arg6,
            TArg7 arg7)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5,
            TArg6 arg6,
            TArg7 arg7,
            TArg8 arg8)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        /// <summary>
        /// As with the shorter overloads, the argument order given here is the order in which
        /// values reach the remote method.
        /// </summary>
        protected void InvokeSynchroneousMethodVoid<TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10>
            (
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5,
            TArg6 arg6,
            TArg7 arg7,
            TArg8 arg8,
            TArg9 arg9,
            TArg10 arg10)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8).Add(arg9).Add(
                arg10);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        protected void InvokeSynchroneousMethodVoid
            <TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10, TArg11>
            (
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5,
            TArg6 arg6,
            TArg7 arg7,
            TArg8 arg8,
            TArg9 arg9,
            TArg10 arg10,
            TArg11 arg11)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8).Add(arg9).Add(
                arg10).Add(arg11);
            this.InvokeSynchroneousMethodVoid(assembler);
        }

        /// <summary>
        /// The result is checked for a remote exception before the return value is converted to
        /// TReturnValue, and a missing return value yields default(TReturnValue).
        /// </summary>
        protected TReturnValue InvokeSynchroneousMethod<TReturnValue>(string methodName)
        {
            var methodReference = new MethodReference(MethodType.Normal, methodName);
            var result = this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodReference, null);

            return this.ProcessInvokeResult<TReturnValue>(result);
        }

        /// <summary>
        /// Same assembly path as the void overloads, but the return value is converted through
        /// ProcessInvokeResult.
        /// </summary>
        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1>(string methodName, TArg1 arg1)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1);
            return this.InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1, TArg2>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2);
            return this.InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1, TArg2, TArg3>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3);
            return this.InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1, TArg2, TArg3, TArg4>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4);
            return this.InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        protected TReturnValue InvokeSynchroneousMethod<TReturnValue, TArg1, TArg2, TArg3, TArg4, TArg5>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5);
            return this.InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        /// <summary>
        /// The assembler is built with MethodType.AsyncBegin, and AddAsync is always chained last;
        /// the callback and state it gathers become AsyncParameters, which configure the
        /// AsyncResultRemoteProxy handed back to the caller.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod(string methodName, AsyncCallback callback, object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// Arguments are appended in order, then the callback and state; the returned IAsyncResult
        /// is the registered proxy, not a remote object.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TArg1>(
            string methodName,
            TArg1 arg1,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).Add(arg2).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2, TArg3>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2, TArg3, TArg4>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// In the progress overloads AddProgress is chained after the ordinary arguments and before
        /// AddAsync, so the progress callback becomes part of the async configuration.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod(
            string methodName,
            ProgressCallback progressCallback,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.AddProgress(progressCallback).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1>(
            string methodName,
            TArg1 arg1,
            ProgressCallback progressCallback,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TArg1, TArg2>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            ProgressCallback progressCallback,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).Add(arg2).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod
            <TArg1, TArg2, TArg3, TArg4, TArg5, TArg6, TArg7, TArg8, TArg9, TArg10>
            (
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            TArg3 arg3,
            TArg4 arg4,
            TArg5 arg5,
            TArg6 arg6,
            TArg7 arg7,
            TArg8 arg8,
            TArg9 arg9,
            TArg10 arg10,
            ProgressCallback progressCallback,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).Add(arg2).Add(arg3).Add(arg4).Add(arg5).Add(arg6).Add(arg7).Add(arg8).Add(arg9).Add(
                arg10).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// Same as the untyped progress overloads, but takes a ProgressCallback typed by TResponse.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TResponse, TArg1>(
            string methodName,
            TArg1 arg1,
            ProgressCallback<TResponse> progressCallback,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        protected IAsyncResult InvokeBeginAsyncMethod<TResponse, TArg1, TArg2>(
            string methodName,
            TArg1 arg1,
            TArg2 arg2,
            ProgressCallback<TResponse> progressCallback,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).Add(arg2).AddProgress(progressCallback).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// The abort callback goes through plain Add, chained between AddProgress and AddAsync.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TArg1>(
            string methodName,
            TArg1 arg1,
            ProgressCallback progressCallback,
            AbortCallback abortCallback,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).AddProgress(progressCallback).Add(abortCallback).AddAsync(callback, asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// The subscription callback is added like the abort callback in the previous overload:
        /// after progress and before the async callback and state.
        /// </summary>
        protected IAsyncResult InvokeBeginAsyncMethod<TArg1>(
            string methodName,
            TArg1 arg1,
            ProgressCallback progressCallback,
            SubscriptionCallback subscriptionCallback,
            AsyncCallback callback,
            object asyncState)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.AsyncBegin, methodName);
            assembler.Add(arg1).AddProgress(progressCallback).Add(subscriptionCallback).AddAsync(
                callback,
                asyncState);
            return this.InvokeBeginAsyncMethod(assembler);
        }

        /// <summary>
        /// Accepts only the IAsyncResult returned by one of the begin overloads; any other object,
        /// including null, throws ArgumentException before anything is sent.
        /// </summary>
        protected void InvokeEndAsyncMethodVoid(string name, IAsyncResult asyncResult)
        {
            var proxy = asyncResult as AsyncResultRemoteProxy;
            if (proxy == null)
            {
                throw new ArgumentException("Invalid async result");
            }

            // The signature lists one IAsyncResult parameter, yet no parameter values are sent;
            // the async call is named only by the proxy's Id in AsyncResultReference.
            var methodRef = new MethodReference(
                MethodType.IndirectAsyncEnd,
                name,
                new[] { typeof(IAsyncResult).AssemblyQualifiedName }) { AsyncResultReference = proxy.Id };
            ProcessInvokeResult(this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodRef, null));
        }

        /// <summary>
        /// Same checks and message as InvokeEndAsyncMethodVoid, but the end call's return value is
        /// converted to TResult, or default(TResult) when none comes back.
        /// </summary>
        protected TResult InvokeEndAsyncMethod<TResult>(string name, IAsyncResult asyncResult)
        {
            var proxy = asyncResult as AsyncResultRemoteProxy;
            if (proxy == null)
            {
                throw new ArgumentException("Invalid async result");
            }

            var methodRef = new MethodReference(
                MethodType.IndirectAsyncEnd,
                name,
                new[] { typeof(IAsyncResult).AssemblyQualifiedName }) { AsyncResultReference = proxy.Id };
            var result = this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodRef, null);
            return this.ProcessInvokeResult<TResult>(result);
        }

        /// <summary>
        /// Shaped like the end calls, but with MethodType.AsyncCancel; any exception reported by
        /// the remote side is rethrown here.
        /// </summary>
        protected void InvokeCancelAsyncMethod(string name, IAsyncResult asyncResult)
        {
            var proxy = asyncResult as AsyncResultRemoteProxy;
            if (proxy == null)
            {
                throw new ArgumentException("Invalid async result");
            }

            var methodRef = new MethodReference(
                MethodType.AsyncCancel,
                name,
                new[] { typeof(IAsyncResult).AssemblyQualifiedName }) { AsyncResultReference = proxy.Id };
            ProcessInvokeResult(this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodRef, null));
        }

        /// <summary>
        /// The fourth MethodReference argument carries the interface's assembly-qualified name; the
        /// parameter-type list is null because no arguments are sent.
        /// </summary>
        protected void InvokeSynchroneousMethodVoidOnInterface<TInterface>(string methodName)
        {
            var methodReference = new MethodReference(MethodType.Normal, methodName, null, typeof(TInterface).AssemblyQualifiedName);
            ProcessInvokeResult(this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodReference, null));
        }

        /// <summary>
        /// Like InvokeSynchroneousMethod without arguments, but the call names TInterface so the
        /// member is looked up on that interface.
        /// </summary>
        protected TReturnValue InvokeSynchroneousMethodOnInterface<TReturnValue, TInterface>(string methodName)
        {
            var methodReference = new MethodReference(MethodType.Normal, methodName, null, typeof(TInterface).AssemblyQualifiedName);
            var result = this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodReference, null);

            return this.ProcessInvokeResult<TReturnValue>(result);
        }

        /// <summary>
        /// The interface type is passed to the assembler itself, so the argument and the interface
        /// name both end up in assembler.MethodReference.
        /// </summary>
        protected TReturnValue InvokeSynchroneousMethodOnInterface<TReturnValue, TInterface, TArg1>(string methodName, TArg1 arg1)
        {
            var assembler = new ParameterAssembler(this.ManagedObjectTable, MethodType.Normal, methodName, typeof(TInterface));
            assembler.Add(arg1);
            return this.InvokeSynchroneousMethod<TReturnValue>(assembler);
        }

        /// <summary>
        /// Property reads are sent as MethodType.PropertyGet with no parameters, and the value is
        /// converted like a method return value.
        /// </summary>
        protected TPropertyType InvokePropertyGet<TPropertyType>(string propertyName)
        {
            var methodReference = new MethodReference(MethodType.PropertyGet, propertyName);
            var result = this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodReference, null);

            return this.ProcessInvokeResult<TPropertyType>(result);
        }

        /// <summary>
        /// Adds TInterface's assembly-qualified name to the property read, in the same position as
        /// the interface method overloads.
        /// </summary>
        protected TPropertyType InvokePropertyGetOnInterface<TInterface, TPropertyType>(string propertyName)
        {
            var methodReference = new MethodReference(MethodType.PropertyGet, propertyName, null, typeof(TInterface).AssemblyQualifiedName);
            var result = this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodReference, null);

            return this.ProcessInvokeResult<TPropertyType>(result);
        }

        /// <summary>
        /// The declared type list uses the static TPropertyType, not the runtime type of value; the
        /// value itself travels as the single carrier produced by WrapArgument.
        /// </summary>
        protected void InvokePropertySet<TPropertyType>(string propertyName, TPropertyType value)
        {
            var methodReference = new MethodReference(
                MethodType.PropertySet,
                propertyName,
                new[] { typeof(TPropertyType).AssemblyQualifiedName });
            var valueCarrier = this.ManagedObjectTable.WrapArgument(value);

            ProcessInvokeResult(this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodReference, new[] { valueCarrier }));
        }

        /// <summary>
        /// Null carrier gives default(TReturnValue). A carrier holding an object reference is
        /// turned into a local object through GetOrAddRemoteObject; any other carrier is resolved
        /// by ParameterCarrier.Resolve.
        /// </summary>
        protected TReturnValue ProcessReturnValue<TReturnValue>(ParameterCarrier returnValueCarrier)
        {
            if (returnValueCarrier == null)
            {
                return default(TReturnValue);
            }

            // The cast is checked only at run time: a mismatched type throws InvalidCastException,
            // and a null result cast to a value type throws NullReferenceException.
            return (TReturnValue)(returnValueCarrier.IsObjectReference
                ? this.ManagedObjectTable.GetOrAddRemoteObject(returnValueCarrier.ResolveObjectReference())
                : ParameterCarrier.Resolve(returnValueCarrier));
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The exception here could be any type.")]
        private static void CheckInvokeResultForException(InvokeResult invocationResult)
        {
            if (invocationResult.Exception == null)
            {
                return;
            }

            Exception exception = null;

            var resolvedInnerException = ExceptionInfo.Resolve(invocationResult.Exception);
            // When the exception cannot be resolved locally, only its type name and message are
            // copied into a ClrExtensionException text.
            if (resolvedInnerException == null)
            {
                exception = new ClrExtensionException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "The target object in the surrogate process has thrown an exception which cannot be deserialized in the calling process.\nException Type : {0}\nException Message : {1}",
                        invocationResult.Exception.ExceptionType,
                        invocationResult.Exception.Message));
            }
            else
            {
                var outerException = new ClrExtensionException(
                    "The target object in the surrogate process has thrown an exception. See the inner exception for information about the original cause of the problem.",
                    resolvedInnerException);

                // GetConstructor with a type array finds only a public instance (string,
                // Exception) constructor; types without one fall back to throwing outerException.
                var constructor =
                    resolvedInnerException.GetType()
                        .GetConstructor(new[] { typeof(string), typeof(Exception) });

                if (constructor != null)
                {
                    try
                    {
                        // Any failure inside the constructor, which Invoke reports as
                        // TargetInvocationException, is swallowed by the catch so the fallback
                        // below still applies.
                        exception = (Exception)constructor.Invoke(
                            new object[] { resolvedInnerException.Message, outerException });
                    }
                    catch (Exception)
                    {
                        exception = null;
                    }
                }

                if (exception == null)
                {
                    exception = outerException;
                }
            }

            // The thrown exception's stack trace starts here; the remote details live only in the
            // inner exceptions.
            throw exception;
        }

        /// <summary>
        /// Void calls need only the exception check; any returned value is ignored.
        /// </summary>
        private static void ProcessInvokeResult(InvokeResult invocationResult)
        {
            CheckInvokeResultForException(invocationResult);
        }

        /// <summary>
        /// Exception check comes first, so a failed call never produces a default return value.
        /// </summary>
        private TReturnValue ProcessInvokeResult<TReturnValue>(InvokeResult invocationResult)
        {
            CheckInvokeResultForException(invocationResult);

            var returnValueCarrier = invocationResult.ReturnValue;
            return returnValueCarrier == null
                ? default(TReturnValue)
                : this.ProcessReturnValue<TReturnValue>(returnValueCarrier);
        }

        /// <summary>
        /// Shared end point of the void typed overloads: sends what the assembler built and only
        /// checks for an exception.
        /// </summary>
        private void InvokeSynchroneousMethodVoid(ParameterAssembler assembler)
        {
            ProcessInvokeResult(
                this.RemoteInvocation.InvokeMethod(this.ObjectReference, assembler.MethodReference, assembler.Parameters));
        }

        /// <summary>
        /// Shared end point of the typed overloads with a return value, including the one-argument
        /// interface variant.
        /// </summary>
        private TReturnValue InvokeSynchroneousMethod<TReturnValue>(ParameterAssembler assembler)
        {
            var result = this.RemoteInvocation.InvokeMethod(
                this.ObjectReference,
                assembler.MethodReference,
                assembler.Parameters);

            return this.ProcessInvokeResult<TReturnValue>(result);
        }

        /// <summary>
        /// The async proxy is created and added to the table before the begin call is sent, and its
        /// Id is attached to the outgoing MethodReference so later end or cancel calls can name the
        /// same async call.
        /// </summary>
        private IAsyncResult InvokeBeginAsyncMethod(ParameterAssembler assembler)
        {
            var asyncResult = this.CreateAsyncCallbackProxy(assembler.AsyncParameters);

            var methodRef = assembler.MethodReference;
            methodRef.AsyncResultReference = asyncResult.Id;

            try
            {
                ProcessInvokeResult(this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodRef, assembler.Parameters));
            }
            catch
            {
                // The begin call failed, so no completion will remove the async call.
                this.ManagedObjectTable.RemoveAsyncCall(asyncResult);
                // Plain rethrow keeps the original exception and stack trace after the table entry
                // has been removed.
                throw;
            }

            return asyncResult;
        }

        /// <summary>
        /// Each begin call gets a new Guid, so two concurrent calls to the same method never share
        /// an async id; the proxy is configured before it is registered.
        /// </summary>
        private AsyncResultRemoteProxy CreateAsyncCallbackProxy(AsyncParameters asyncParameters)
        {
            var result = new AsyncResultRemoteProxy(Guid.NewGuid(), this.ManagedObjectTable, this.RemoteInvocation);
            result.Configure(asyncParameters);
            this.ManagedObjectTable.AddAsyncCall(result);
            return result;
        }

        /// <summary>
        /// Sent as an ordinary method with no parameters; an exception from the remote side
        /// propagates to CheckKeepAlive, leaving its flags unset.
        /// </summary>
        private void ConnectRemoteEvents()
        {
            var methodReference = new MethodReference(MethodType.Normal, MethodConnectRemoteEvents);
            ProcessInvokeResult(this.RemoteInvocation.InvokeMethod(this.ObjectReference, methodReference, null));
        }
    }
}
