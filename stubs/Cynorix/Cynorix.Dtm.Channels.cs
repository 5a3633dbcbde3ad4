// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.Channels
{
    using System;
    using System.Collections.Generic;
    using Cynorix.Communication;
    public delegate void ChannelsChangedEventHandler();
    [Serializable]
    public class CommunicationChannelInfo
    {
    }
    public interface IChannels
    {
        event ChannelsChangedEventHandler ChannelsChanged;
        CommunicationChannelInfo CommunicationChannelInfos { get; }
        IEnumerable<KeyValuePair<string, ICommunicationChannel>> CommunicationChannels { get; }
    }
}
