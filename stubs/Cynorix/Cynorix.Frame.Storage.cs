// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Frame.Storage
{
    using System;
    using System.Collections.Generic;
    public enum LockResult
    {
        Locked,
        AlreadyLocked
    }
    public interface IDataset
    {
        event TransactionStartedEventHandler TransactionStarted;
        event TransactionCommittedEventHandler TransactionCommitted;
        event TransactionClosedEventHandler TransactionClosed;
        Guid FormatId { get; set; }
        IDataSubsetDictionary InstanceData { get; }
        IDataSubsetDictionary BulkData { get; }
        LockResult StartTransaction();
        void CommitTransaction();
        void CloseTransaction(bool commitData);
    }
    public interface IDataSubsetDictionary : IEnumerable<KeyValuePair<string, IDataSubset>>
    {
        IDataSubset this[string key] { get; }
        IDataSubset Add(string key, byte[] data);
        IDataSubset Add(string key, byte[] data, string descriptor);
        bool Remove(string key);
        void Clear();
        bool ContainsKey(string key);
        bool TryGetValue(string key, out IDataSubset dataSubset);
    }
    public interface IDataSubset
    {
        string Key { get; }
        string Descriptor { get; set; }
        byte[] ReadData();
        void WriteData(byte[] data);
    }
}
