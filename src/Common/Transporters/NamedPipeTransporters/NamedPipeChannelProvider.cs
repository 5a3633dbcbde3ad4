/*
 * Hands out named-pipe server and client channels; it keeps no state, so every call yields a new,
 * independent channel.
 */
#region HiddenProperty

using System.Diagnostics.CodeAnalysis;
using Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters;

#endregion

namespace Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters
{
    /// <summary>
    /// Concrete channel provider for NamedPipe Transporter based inter-process communication.
    /// </summary>
    internal class NamedPipeChannelProvider : ITransportChannelProvider
    {
        /// <summary>
        /// Named pipes need no setup.
        /// </summary>
        void ITransportChannelProvider.Initialize()
        {
        }

        ITransportServerChannel ITransportChannelProvider.CreateServerChannel()
        {
            return new NamedPipeServerChannel();
        }

        ITransportClientChannel ITransportChannelProvider.CreateClientChannel()
        {
            return new NamedPipeClientChannel();
        }
    }
}
