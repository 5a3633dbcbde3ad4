/*
 * Proxies a remote key/value enumerator. MoveNext, Reset and Dispose are forwarded by name against
 * the named interface. Current is fetched as a KeyValuePairCarrier and rebuilt locally into a
 * KeyValuePair: the key is resolved from its carrier, and the value is filled in only when it
 * arrives as an object reference, which is then looked up or added in the managed object table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class EnumeratorProxy<TKey, TValue> : RemoteProxyBase, IEnumerator<KeyValuePair<TKey, TValue>>
    {
        #region IEnumerator<KeyValuePair<TKey, TValue>> Members

        public EnumeratorProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            :base (objectReference, managedObjectTable, remoteInvocation)
        {
        }
        void IDisposable.Dispose()
        {
            InvokeSynchroneousMethodVoidOnInterface<IDisposable>("Dispose");
        }

        bool IEnumerator.MoveNext()
        {
            return InvokeSynchroneousMethodOnInterface<bool, IEnumerator>("MoveNext");
        }

        void IEnumerator.Reset()
        {
            InvokeSynchroneousMethodVoidOnInterface<IEnumerator>("Reset");
        }

        KeyValuePair<TKey, TValue> IEnumerator<KeyValuePair<TKey, TValue>>.Current
        {
            get
            {
                // A null carrier yields a default pair, with a default key and a default value,
                // rather than an exception.
                KeyValuePairCarrier currentValue = InvokePropertyGet<KeyValuePairCarrier>("Current");

                if (currentValue == null)
                {
                    return new KeyValuePair<TKey, TValue>();
                }

                return ProcessCurrent(currentValue);
            }
        }

        /// <summary>
        /// A Value that is null or not an object reference leaves value at default(TValue). For
        /// example, such a carrier gives (key, null) for a reference-type TValue.
        /// </summary>
        private KeyValuePair<TKey, TValue> ProcessCurrent(KeyValuePairCarrier current)
        {
            TKey key = (TKey)ParameterCarrier.Resolve(current.Key);
            TValue value = default(TValue);

            ParameterCarrier valueObject = current.Value;
            if (valueObject != null && valueObject.IsObjectReference)
            {
                ObjectReference objectReference = valueObject.ResolveObjectReference();
                Object obj = ManagedObjectTable.GetOrAddRemoteObject(objectReference);
                // If the table returns null, value also stays at its default.
                if (obj != null)
                {
                    value = (TValue)obj;
                }
            }
            return new KeyValuePair<TKey, TValue>(key, value);
        }

        object IEnumerator.Current
        {
            get 
            {
                // Unlike the generic Current, this returns null rather than a default pair when
                // the result is missing or is not a KeyValuePairCarrier. Otherwise it returns the
                // rebuilt pair boxed as an object.
                KeyValuePairCarrier currentValue = InvokePropertyGetOnInterface<IEnumerator, Object>("Current") as KeyValuePairCarrier;

                if (currentValue == null)
                {
                    return null;
                }

                return ProcessCurrent(currentValue);
            }
        }

        #endregion
    }
}
