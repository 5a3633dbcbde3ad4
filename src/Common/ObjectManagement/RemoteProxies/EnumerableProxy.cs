/*
 * Exposes a remote key/value enumerable as IEnumerable<KeyValuePair<TKey, TValue>> by forwarding
 * GetEnumerator by name through the base class. The non-generic GetEnumerator delegates to the
 * generic one, so both go through the same remote call.
 */
using System.Collections;
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class EnumerableProxy<TKey, TValue> : RemoteProxyBase, IEnumerable<KeyValuePair<TKey, TValue>>
    {
        public EnumerableProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            :base (objectReference, managedObjectTable, remoteInvocation)
        {
        }
        #region IEnumerable<KeyValuePair<TKey, TValue>> Members

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Each call makes a fresh remote GetEnumerator request.
            return InvokeSynchroneousMethod<IEnumerator<KeyValuePair<TKey, TValue>>> ("GetEnumerator");
        }
        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
