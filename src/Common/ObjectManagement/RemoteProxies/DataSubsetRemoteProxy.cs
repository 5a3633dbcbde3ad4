/*
 * Forwards IDataSubset to a remote object: Key and Descriptor are read or written as remote
 * property calls, and the byte content moves through remote ReadData and WriteData calls, so every
 * access is a round trip and nothing is cached here.
 */
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Frame.Storage;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DataSubsetRemoteProxy : RemoteProxyBase, IDataSubset
    {
        public DataSubsetRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        string IDataSubset.Key
        {
            get
            {
                return InvokePropertyGet<string>("Key");
            }
        }

        string IDataSubset.Descriptor
        {
            get
            {
                return InvokePropertyGet<string>("Descriptor");
            }

            // Setting Descriptor is a remote write, so a later get returns whatever the remote
            // object then holds.
            set
            {
                InvokePropertySet("Descriptor", value);
            }
        }

        byte[] IDataSubset.ReadData()
        {
            return InvokeSynchroneousMethod<byte[]>("ReadData");
        }

        void IDataSubset.WriteData(byte[] data)
        {
            InvokeSynchroneousMethodVoid("WriteData", data);
        }
    }
}
