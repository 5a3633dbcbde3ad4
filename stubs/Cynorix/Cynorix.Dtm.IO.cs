// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.IO
{
    using System;
    public delegate void ProcessDataChangedEventHandler(Guid protocolId, CynorixList<IdReference> changedIOSignalInfos);
    [Serializable]
    public class ProcessDataInfo
    {
    }
    public interface IProcessData
    {
        event ProcessDataChangedEventHandler ProcessDataChanged;
        IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState);
        ProcessDataInfo EndGetProcessData(IAsyncResult asyncResult);
        void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked);
    }
}
