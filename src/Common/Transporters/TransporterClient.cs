/*
 * Client side of a transporter, bound at construction to the server id that names the pipe.
 * Connect creates a channel through the provider, blocks until it reaches the server, then starts
 * the base request/response handling on it. Disconnect just calls Dispose, which disconnects and
 * disposes the channel before the base disposes its thread group and event pool.
 */
using Cynorix.ClrExtension.Common.Messages;

#region HiddenProperty

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Cynorix.ClrExtension.Common.Transporters;

#endregion

namespace Cynorix.ClrExtension.Common.Transporters
{
    /// <summary>
    /// Base class for transporter client.
    /// </summary>
    internal abstract class TransporterClient : TransporterBase
    {
        private readonly string _serverId;
        private readonly object _syncRoot = new object();

        #region Client

        private ITransportClientChannel _clientChannel;

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected TransporterClient(string id)
        {
            Trace(@"cons");
            this._serverId = id;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public void Connect()
        {
            Trace(@"Connect");
            this.InitClientChannel();
            this.StartListening(this._clientChannel);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public void Disconnect()
        {
            Trace(@"Disconnect");
            this.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            Trace(@"Dispose");
            if (disposing)
            {
                this.DeInitClientChannel();
            }

            base.Dispose(disposing);
        }

        [Conditional(@"transporter")]
        private static void Trace(string format, params object[] args)
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void InitClientChannel()
        {
            lock (this._syncRoot)
            {
                this._clientChannel = GetChannelProvider().CreateClientChannel();
                // Blocks until the server's pipe accepts the connection.
                this._clientChannel.Connect(this._serverId);
            }
        }

        private void DeInitClientChannel()
        {
            lock (this._syncRoot)
            {
                // The null check makes repeated Disconnect or Dispose calls harmless.
                if (this._clientChannel != null)
                {
                    this._clientChannel.Disconnect();
                    // For the named-pipe channel, Disconnect has already disposed it; this second
                    // Dispose is harmless there because its disposals check for null.
                    this._clientChannel.Dispose();
                    this._clientChannel = null;
                }
            }
        }
        
        #endregion

    }
}
