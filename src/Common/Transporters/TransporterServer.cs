/*
 * Owns the server channel of a transporter. Start creates a channel from the provider, starts it
 * under the given id and then listens on it. Dispose shuts the channel down and clears it before
 * the base class disposes.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
    /// <summary>
    /// Base class for transporter server: the surrogate's end of the pipe.
    /// </summary>
    internal abstract class TransporterServer : TransporterBase
    {
        private readonly object _syncRoot = new object();
        private ITransportServerChannel _serverChannel;

        public void Start(string id)
        {
            lock (this._syncRoot)
            {
                this._serverChannel = GetChannelProvider().CreateServerChannel();
                this._serverChannel.Start(id);
            }

            this.StartListening(this._serverChannel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (this._syncRoot)
                {
                    // The null check lets Dispose run before Start, or more than once, without
                    // touching a channel.
                    if (this._serverChannel != null)
                    {
                        this._serverChannel.Shutdown();
                        this._serverChannel = null;
                    }
                }
            }

            base.Dispose(disposing);
        }
    }
}
