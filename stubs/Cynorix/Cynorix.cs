// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix
{
    using System;
    using System.Collections.Generic;
    [Serializable]
    public class CynorixList<T> : List<T>
    {
    }
    [Serializable]
    public class ProgressInfo
    {
        public int Percentage { get; set; }
    }
    [Serializable]
    public class ProgressInfo<T> : ProgressInfo
    {
        public T Data { get; set; }
    }
    public delegate void ProgressCallback(ProgressInfo progressInfo, object asyncState);
    public delegate void ProgressCallback<T>(ProgressInfo<T> progressInfo, object asyncState);
    public delegate void TransactionStartedEventHandler();
    public delegate void TransactionCommittedEventHandler();
    public delegate void TransactionClosedEventHandler();
    [Serializable]
    public class BusCategory
    {
    }
    [Serializable]
    public class IdReference
    {
    }
    [Serializable]
    public class UserInfo
    {
    }
}
