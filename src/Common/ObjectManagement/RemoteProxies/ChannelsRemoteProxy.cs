/*
 * Local proxy for a remote IChannels object: the two channel properties are read remotely by name,
 * while ChannelsChanged handlers are kept in this proxy. Each subscription calls CheckKeepAlive,
 * and CheckAllowCollection runs once no handler remains. Incoming remote events arrive through
 * RaiseEvent, which selects the delegate by event name and passes it to DoRaiseEvent.
 */
using Cynorix.Dtm.Channels;
using Cynorix.Communication;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ChannelsRemoteProxy : RemoteProxyBase, IChannels
    {
        private ChannelsChangedEventHandler _channelsChanged;
        /// <summary>
        /// Guards subscription changes so the delegate update and the following lifetime check
        /// happen together.
        /// </summary>
        private readonly object _eventHandlerLock = new object();

        public ChannelsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        #region IChannels Members

        event ChannelsChangedEventHandler IChannels.ChannelsChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _channelsChanged += value;
                    CheckKeepAlive();
                }
            }

            remove
            {
                lock (_eventHandlerLock)
                {
                    _channelsChanged -= value;
                    // Reached also when remove runs with no handler subscribed, since null minus a
                    // handler is null.
                    if (_channelsChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        CommunicationChannelInfo IChannels.CommunicationChannelInfos
        {
            get { return InvokePropertyGet<CommunicationChannelInfo>("CommunicationChannelInfos"); }
        }

        System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, ICommunicationChannel>> IChannels.CommunicationChannels
        {
            get { return InvokePropertyGet<System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, ICommunicationChannel>>>("CommunicationChannels"); }
        }

        #endregion

        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            System.MulticastDelegate multicastDelegate;

            // Only ChannelsChanged is recognised; other names give null instead of a result.
            switch (eventName)
            {
                case "ChannelsChanged":
                    multicastDelegate = _channelsChanged;
                    break;

                default:
                    return null;
            }

            return DoRaiseEvent(multicastDelegate, parameters);
        }

        /// <summary>
        /// True while at least one ChannelsChanged handler is attached.
        /// </summary>
        protected override bool EventsIsRegisted()
        {
            return _channelsChanged != null;
        }
    }
}
