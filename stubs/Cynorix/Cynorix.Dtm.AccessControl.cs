// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.AccessControl
{
    using System;
    using Cynorix.Dtm.DataAccess;
    public interface ICustomConfiguration
    {
        IAsyncResult BeginGetAllDataInfo(AsyncCallback callback, object asyncState);
        DataInfo EndGetAllDataInfo(IAsyncResult asyncResult);
        IAsyncResult BeginEnableParameters(CynorixList<IdReference> accessibleDataItemIds, AsyncCallback callback, object asyncState);
        void EndEnableParameters(IAsyncResult asyncResult);
    }
    public interface IDeviceCustomConfiguration : ICustomConfiguration
    {
    }
    public interface IInstanceCustomConfiguration : ICustomConfiguration
    {
    }
}
