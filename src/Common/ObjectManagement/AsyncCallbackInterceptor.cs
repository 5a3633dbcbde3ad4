/*
 * Forwards completion and progress notifications from a local asynchronous operation to the other
 * side of a generic invocation channel. Every message targets the asynchronous result identified
 * by the Guid given at construction, typed as IAsyncResult. Completion sends an InvokeEndAsync
 * call with no parameters. Progress sends a ProgressCallback call with the progress info wrapped
 * in a ParameterCarrier. For a progress info type known only at run time, a closed generic helper
 * is built by reflection so the delegate matches ProgressCallback<T>.
 */
using System;
using System.Runtime.Remoting.Messaging;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
	internal class AsyncCallbackInterceptor
	{
		private readonly ManagedObjectTable _managedObjectTable;
		private readonly IGenericInvocation _remoteInvocation;
		/// <summary>
		/// Id of the remote asynchronous result, used as the target id of every forwarded message.
		/// </summary>
		private readonly Guid _asyncResultReference;

		public AsyncCallbackInterceptor(ManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation,
			Guid id)
		{
			_managedObjectTable = managedObjectTable;
			_remoteInvocation = remoteInvocation;
			_asyncResultReference = id;
		}

		public AsyncCallback GetAsyncCallback()
		{
			return AsyncCallback;
		}

		public Delegate GetProgressCallback()
		{
			return new ProgressCallback(ProgressCallback);
		}

		/// <summary>
		/// For example, typeof(int) builds ProgressCallbackImpl&lt;int&gt;, whose delegate is a
		/// ProgressCallback&lt;int&gt;; the cast holds because every closed form derives from the
		/// nongeneric base.
		/// </summary>
		public Delegate GetProgressCallback(Type progressInfoType)
		{
			ProgressCallbackImpl impl = (ProgressCallbackImpl)Activator.CreateInstance(
				typeof(ProgressCallbackImpl<>).MakeGenericType(new[] { progressInfoType }));

			return impl.GetDelegate(_asyncResultReference, _remoteInvocation);
		}

		/// <summary>
		/// The nongeneric base lets GetProgressCallback call the generic helper without naming its
		/// type argument at compile time.
		/// </summary>
		private abstract class ProgressCallbackImpl
		{
			public abstract Delegate GetDelegate(Guid asyncInvokeId, IGenericInvocation remoteInvocation);
		}

		private class ProgressCallbackImpl<TProgressInfo> : ProgressCallbackImpl
		{
			/// <summary>
			/// Set by GetDelegate, so each helper instance serves the one delegate it returns.
			/// </summary>
			private Guid _asyncInvokeId;
			private IGenericInvocation _remoteInvocation;

			public override Delegate GetDelegate(Guid asyncInvokeId, IGenericInvocation remoteInvocation)
			{
				_asyncInvokeId = asyncInvokeId;
				_remoteInvocation = remoteInvocation;
				return new ProgressCallback<TProgressInfo>(ProgressCallback);
			}

			private void ProgressCallback(ProgressInfo<TProgressInfo> progressInfo, object asyncState)
			{
				MethodReference methodReference = new MethodReference(MethodType.ProgressCallback, null);
				ObjectReference objectReference =
					new ObjectReference(_asyncInvokeId, typeof(IAsyncResult).AssemblyQualifiedName);
				ParameterCarrier progressData = ParameterCarrier.Create(progressInfo);
				_remoteInvocation.InvokeMethod(objectReference, methodReference,
					new[] { progressData });
			}
		}

		private void ProgressCallback(ProgressInfo progressInfo, object asyncState)
		{
			MethodReference methodReference = new MethodReference(MethodType.ProgressCallback, null);
			ObjectReference objectReference = new ObjectReference(_asyncResultReference, typeof(IAsyncResult).AssemblyQualifiedName);
			ParameterCarrier progressData = ParameterCarrier.Create(progressInfo);
			_remoteInvocation.InvokeMethod(objectReference, methodReference, new[] { progressData });
		}

		/// <summary>
		/// A null result throws before anything is sent; otherwise the null parameter list tells
		/// the other side there are no arguments to unpack.
		/// </summary>
		private void AsyncCallback(IAsyncResult asyncResult)
		{
			if (asyncResult == null)
			{
				throw new ArgumentNullException("asyncResult");
			}

			MethodReference methodReference = new MethodReference(MethodType.InvokeEndAsync, null);
			ObjectReference objectReference = new ObjectReference(_asyncResultReference, typeof(IAsyncResult).AssemblyQualifiedName);
			_remoteInvocation.InvokeMethod(objectReference, methodReference, null);
		}
	}
}
