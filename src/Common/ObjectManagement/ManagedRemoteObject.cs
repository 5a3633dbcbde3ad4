using System;
using System.Globalization;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
	/// <summary>
	/// Collects some information about a managed reference.
	/// </summary>
	class ManagedRemoteObject : ManagedObject
	{
		/// <summary>
		/// Held weakly so that this entry does not keep the proxy alive. Once the proxy is
		/// collected, RemoteProxy and GetObject return null and IsAlive is false.
		/// </summary>
		private readonly WeakReference _remoteProxyRef;

		private readonly string _toString;

		/// <summary>
		/// Initializes a new instance of the <see cref="ManagedRemoteObject"/> class.
		/// </summary>
		/// <param name="objectReference">The object reference.</param>
		/// <param name="remoteProxy">The remote proxy.</param>
		public ManagedRemoteObject(ObjectReference objectReference, object remoteProxy)
			: base(objectReference)
		{
			_remoteProxyRef = new WeakReference(remoteProxy);
			// The text is built once, while the proxy is known to be reachable, so ToString still
			// works after the weak target is gone. A null remoteProxy throws here.
			_toString = String.Format(
				CultureInfo.InvariantCulture,
				"Remote Object of type {0} (#{1})",
				remoteProxy.GetType().FullName,
				remoteProxy.GetHashCode());
		}

		/// <summary>
		/// Gets the remote proxy.
		/// </summary>
		/// <value>The remote proxy.</value>
		public object RemoteProxy
		{
			get
			{
				return _remoteProxyRef.Target;
			}
		}

		/// <summary>
		/// True when the remote proxy can still be resolved.
		/// </summary>
		public bool IsAlive
		{
			get
			{
				return _remoteProxyRef.IsAlive;
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return _toString;
		}

		/// <summary>
		/// Returns the reference.
		/// </summary>
		/// <returns></returns>
		public override object GetObject()
		{
			return RemoteProxy;
		}
	}
}
