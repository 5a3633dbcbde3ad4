// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.DataAccess
{
    using System;
    public delegate void DataInfoChangedEventHandler(CynorixList<IdReference> changedData);
    public delegate void ModifiedInDtmChangedEventHandler(ModificationInDtm modifiedInDtm);
    public delegate void ModifiedInDeviceChangedEventHandler(ModificationInDevice modifiedInDevice);
    public enum ModificationInDtm
    {
        NotModified,
        Modified
    }
    public enum ModificationInDevice
    {
        NotModified,
        Modified
    }
    /// <summary>
    /// DataInfo and the request and response classes are empty in this stub, whereas the FDT 2
    /// types they imitate carry data items and their values.
    /// </summary>
    [Serializable]
    public class DataInfo
    {
    }
    [Serializable]
    public class ReadRequest
    {
    }
    [Serializable]
    public class WriteRequest
    {
    }
    [Serializable]
    public class ResponseInfo
    {
    }
    public interface IData
    {
        event DataInfoChangedEventHandler DataInfoChanged;
        IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelGetDataInfo(IAsyncResult asyncResult);
        DataInfo EndGetDataInfo(IAsyncResult asyncResult);
        IAsyncResult BeginRead(CynorixList<ReadRequest> readRequests, ProgressCallback<CynorixList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);
        void CancelRead(IAsyncResult asyncResult);
        CynorixList<ResponseInfo> EndRead(IAsyncResult asyncResult);
        IAsyncResult BeginWrite(CynorixList<WriteRequest> writeRequests, ProgressCallback<CynorixList<ResponseInfo>> progress, AsyncCallback callback, object asyncState);
        void CancelWrite(IAsyncResult asyncResult);
        CynorixList<ResponseInfo> EndWrite(IAsyncResult asyncResult);
    }
    public interface IDeviceData : IData
    {
        event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;
        ModificationInDevice ModifiedInDevice { get; }
    }
    public interface IInstanceData : IData
    {
        event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;
        event DataInfoChangedEventHandler DataValueChanged;
        ModificationInDtm ModifiedInDtm { get; }
    }
}
