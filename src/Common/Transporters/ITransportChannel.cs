namespace Cynorix.ClrExtension.Common.Transporters
{
    using System;
    using Cynorix.ClrExtension.Common.Messages;

    /// <summary>
    /// Represents an ordered message transport channel to a specific endpoint. 
    /// </summary>
    internal interface ITransportChannel : IDisposable
    {
        void SendMessage(TransporterMessage message);
        /// <summary>
        /// Incoming traffic is split: requests go to the first callback, responses to the second.
        /// </summary>
        void StartListening(Action<TransporterRequest> requestCallback, Action<TransporterResponse> responseCallback);
    }
}
