/*
 * Joins two in-memory ends so that a message sent at one end is cut into packages by that end's
 * PackageEnvelopeFormatter, and each package is copied into the peer's queue. The peer's reader
 * thread feeds the packages to the peer's own formatter, which reassembles them and dispatches
 * requests and responses to the callbacks. CreatePair must link both ends before either sends.
 * StartListening must run on the receiving end before anything arrives, because the callbacks are
 * read as each envelope completes.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.Transporters;
using Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters;

namespace Cynorix.ClrExtension.Tests
{
    /// <summary>
    /// Test helper standing in for the named pipe, which Mono cannot open in message mode: one end of an
    /// in-memory pair. Every message goes through the real PackageEnvelopeFormatter and the binary formatter,
    /// and each end reads its packages on one thread, as a pipe's reader does.
    /// </summary>
    internal sealed class InMemoryChannel : ITransportChannel
    {
        /// <summary>
        /// Packages pushed by the peer. Only the reader thread takes from it, so packages are
        /// handled one at a time in arrival order.
        /// </summary>
        private readonly BlockingCollection<byte[]> _incoming = new BlockingCollection<byte[]>();
        private readonly PackageEnvelopeFormatter _formatter;
        /// <summary>
        /// Set only by CreatePair. SendPackage writes into this end's queue.
        /// </summary>
        private InMemoryChannel _peer;
        private Action<TransporterRequest> _requestCallback;
        private Action<TransporterResponse> _responseCallback;

        private InMemoryChannel()
        {
            // The formatter calls SendPackage for every package it cuts, and calls
            // OnEnvelopeReceived once per fully reassembled envelope.
            this._formatter = new PackageEnvelopeFormatter(this.SendPackage, this.OnEnvelopeReceived);
            // The background flag means a reader blocked on an empty queue does not keep the test
            // process alive.
            new Thread(this.Read) { IsBackground = true, Name = "InMemoryChannel reader" }.Start();
        }

        public static void CreatePair(out InMemoryChannel frameEnd, out InMemoryChannel surrogateEnd)
        {
            frameEnd = new InMemoryChannel();
            surrogateEnd = new InMemoryChannel();
            frameEnd._peer = surrogateEnd;
            surrogateEnd._peer = frameEnd;
        }

        public void SendMessage(TransporterMessage message)
        {
            this._formatter.SendEnvelope(TransporterEnvelope.Package(message));
        }

        public void StartListening(Action<TransporterRequest> requestCallback, Action<TransporterResponse> responseCallback)
        {
            this._requestCallback = requestCallback;
            this._responseCallback = responseCallback;
        }

        public void Dispose()
        {
            // Lets the reader's loop end once the queued packages are drained. After this, a
            // peer's SendPackage throws InvalidOperationException from Add, which TransporterTests
            // relies on.
            this._incoming.CompleteAdding();
        }

        private void SendPackage(byte[] buffer, int offset, int count)
        {
            // The queued array owns its own bytes, because another thread reads it later, after
            // the sender's call has returned.
            var package = new byte[count];
            Buffer.BlockCopy(buffer, offset, package, 0, count);
            this._peer._incoming.Add(package);
        }

        private void Read()
        {
            foreach (var package in this._incoming.GetConsumingEnumerable())
            {
                this._formatter.OnReceivedMessage(package, package.Length);
            }
        }

        private void OnEnvelopeReceived(TransporterEnvelope envelope)
        {
            var message = envelope.Unpackage();
            var request = message as TransporterRequest;
            if (request != null)
            {
                this._requestCallback(request);
            }
            else
            {
                // Anything that is not a request is cast to a response; any other message type
                // would fail this cast.
                this._responseCallback((TransporterResponse)message);
            }
        }
    }
}
