// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.ProcessImage
{
    using System;
    public delegate void ProcessImageChangedEventHandler(string masterId);
    [Serializable]
    public class ProcessImageInfo
    {
    }
    [Serializable]
    public class BusMasterInfo
    {
    }
    public interface IProcessImage
    {
        event ProcessImageChangedEventHandler ProcessImageChanged;
        CynorixList<BusMasterInfo> BusMasterInfo { get; set; }
        IAsyncResult BeginGetProcessImageInfo(string masterId, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelGetProcessImageInfo(IAsyncResult asyncResult);
        ProcessImageInfo EndGetProcessImageInfo(IAsyncResult asyncResult);
        IAsyncResult BeginSetProcessImageInfo(string masterId, ProcessImageInfo processImageDescription, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndSetProcessImageInfo(IAsyncResult asyncResult);
        void SetIOSignalInfo(string id, string frameApplicationTag, bool isLocked);
    }
}
