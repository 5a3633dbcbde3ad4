/*
 * Exposes a remote data-subset dictionary through IDataSubsetDictionary by forwarding each member
 * as a synchronous remote call named after the target member. The calls use the object reference,
 * object table and invocation channel held by RemoteProxyBase. Lookups, adds, removes and key
 * checks pass their arguments straight through the base helpers, and both enumerator forms end in
 * one remote GetEnumerator call. TryGetValue alone builds its invocation by hand so it can carry
 * an out parameter and read it back from the by-ref results.
 */
using System.Collections;
using System.Collections.Generic;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;
using Cynorix.Frame.Storage;
using Cynorix.FrameComponent.Utilities;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DataSubsetDictionaryRemoteProxy : RemoteProxyBase, IDataSubsetDictionary
    {
        public DataSubsetDictionaryRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        /// <summary>
        /// Indexer reads are sent as get_Item, the CLR name of an indexer getter, so the remote
        /// side resolves them as the indexer rather than as an ordinary method.
        /// </summary>
        IDataSubset IDataSubsetDictionary.this[string key]
        {
            get
            {
                return InvokeSynchroneousMethod<IDataSubset, string>("get_Item", key);
            }
        }

        IEnumerator<KeyValuePair<string, IDataSubset>> IEnumerable<KeyValuePair<string, IDataSubset>>.GetEnumerator()
        {
            return InvokeSynchroneousMethodOnInterface<IEnumerator<KeyValuePair<string, IDataSubset>>,IEnumerable<KeyValuePair<string, IDataSubset>>>("GetEnumerator");
        }

        /// <summary>
        /// The non-generic enumerator delegates to the generic one, so both forms make the same
        /// single remote call on the generic IEnumerable interface.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
        	return ((IEnumerable<KeyValuePair<string, IDataSubset>>) this).GetEnumerator();
        }

        IDataSubset IDataSubsetDictionary.Add(string key, byte[] data)
        {
            return InvokeSynchroneousMethod<IDataSubset, string, byte[]>("Add", key, data);
        }

        IDataSubset IDataSubsetDictionary.Add(string key, byte[] data, string descriptor)
        {
            return InvokeSynchroneousMethod<IDataSubset, string, byte[], string>("Add", key, data, descriptor);
        }

        bool IDataSubsetDictionary.Remove(string key)
        {
            return InvokeSynchroneousMethod<bool, string>("Remove", key);
        }

        void IDataSubsetDictionary.Clear()
        {
            InvokeSynchroneousMethodVoid("Clear");
        }

        bool IDataSubsetDictionary.ContainsKey(string key)
        {
            return InvokeSynchroneousMethod<bool, string>("ContainsKey", key);
        }

        bool IDataSubsetDictionary.TryGetValue(string key, out IDataSubset dataSubset)
        {
            // Assigned first because an out parameter must be set on every path; it stays null
            // when the reply carries no by-ref values.
            dataSubset = null;
            // The second slot is a null placeholder for the out argument; only the key is wrapped
            // through the object table.
            ParameterCarrier[] parameters = new[] { ManagedObjectTable.WrapArgument(key), null };

            // One assembly-qualified type name per slot in parameters, in the same order, so the
            // remote method is identified by its full signature.
            string[] parameterTypeNames = new[]
                                          {
                                              typeof (string).AssemblyQualifiedName,
                                              typeof (IDataSubset).AssemblyQualifiedName
                                          };

            MethodReference methodReference = new MethodReference(MethodType.Normal, "TryGetValue",
                                                                   parameterTypeNames);

            InvokeResult invokeResult = RemoteInvocation.InvokeMethod(ObjectReference, methodReference, parameters);

            bool returnValue = ProcessReturnValue<bool>(invokeResult.ReturnValue);

            if (invokeResult.ByRefParameters != null)
            {
                // The out value is read from the first by-ref result, not from the parameters
                // array sent with the call.
                dataSubset = ProcessReturnValue<IDataSubset>(invokeResult.ByRefParameters[0]);
            }

            return returnValue;
        }
    }
}
