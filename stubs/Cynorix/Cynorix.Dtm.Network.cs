// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.Network
{
    using System;
    public delegate void AddressInfoChangedEventHandler(Guid protocolId);
    public delegate void NetworkDataInfoChangedEventHandler(Guid protocolId, CynorixList<IdReference> changedNetworkDataItems);
    /// <summary>
    /// These four classes are empty here, unlike the FDT 2 types, which hold addresses and network
    /// data.
    /// </summary>
    [Serializable]
    public class AddressInfo
    {
    }
    [Serializable]
    public class NetworkDataInfo
    {
    }
    [Serializable]
    public class NetworkData
    {
    }
    [Serializable]
    public class PortInfo
    {
    }
    public interface INetworkData
    {
        event AddressInfoChangedEventHandler AddressInfoChanged;
        event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged;
        CynorixList<BusCategory> ActiveProtocols { get; set; }
        AddressInfo GetAddressInfo(Guid protocolId);
        void SetAddressInfo(AddressInfo deviceAddresses);
        NetworkDataInfo GetNetworkDataInfo(Guid protocolId);
        void SetNetworkData(NetworkData networkData);
    }
    public interface IPorts
    {
        IAsyncResult BeginGetPortInfo(AsyncCallback callback, object asyncState);
        PortInfo EndGetPortInfo(IAsyncResult asyncResult);
    }
}
