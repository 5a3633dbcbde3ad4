/*
 * Splits serialized envelopes into packages that fit the pipe buffer and reassembles them on
 * receipt. The package id tells its role: 0 carries a whole envelope, a positive id carries a
 * non-final chunk, and a negative id carries the last chunk of the message whose id is its
 * absolute value. Chunks are appended to a MemoryStream keyed by that id until the last one
 * arrives, so packages of different messages may interleave. _readStreams is used without a lock,
 * so OnReceivedPackage must be called for one package at a time, as the channel's read loop does.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

#region HiddenProperty

using Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters;

#endregion

namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    internal sealed class PackageEnvelopeFormatter : EnvelopeFormatter
    {
        private readonly Dictionary<int, MemoryStream> _readStreams;

        public PackageEnvelopeFormatter(SendMessageHandler sendMessageHandler, ReceivedEnvelopeHandler receivedEnvelopeHandler)
            : base(sendMessageHandler, receivedEnvelopeHandler)
        {
            this._readStreams = new Dictionary<int, MemoryStream>();
        }

        public override void SendEnvelope(TransporterEnvelope envelope)
        {
            using (var stream = new MemoryStream())
            {
                SerializeEnvelope(stream, envelope);
                this.SendBinary(stream.ToArray());
            }
        }

        protected override void OnReceivedPackage(int id, byte[] buffer, int offset, int count)
        {
            if (id == 0)
            {
                // Wraps the received bytes in place, so single-package messages are read straight
                // from the read buffer.
                using (var readStream = new MemoryStream(buffer, offset, count))
                {
                    this.DeserializeEnvelope(readStream);
                }
            }
            else if (id < 0)
            {
                id = -id;

                MemoryStream readStream = this._readStreams[id];
                readStream.Write(buffer, offset, count);

                try
                {
                    // Rewinds so deserialization starts at the first chunk and not at the end just
                    // written.
                    readStream.Seek(0, SeekOrigin.Begin);
                    this.DeserializeEnvelope(readStream);
                }
                finally
                {
                    // Runs even if deserialization throws, so a broken message does not leave its
                    // stream in the dictionary.
                    readStream.Dispose();
                    this._readStreams.Remove(id);
                }
            }
            else
            {
                MemoryStream readStream;
                if (this._readStreams.ContainsKey(id))
                {
                    readStream = this._readStreams[id];
                }
                else
                {
                    // The first chunk of a new message starts its stream.
                    readStream = new MemoryStream();
                    this._readStreams.Add(id, readStream);
                }

                readStream.Write(buffer, offset, count);
            }
        }

        private void SendBinary(byte[] message)
        {
            int length = message.Length;

            // No need to split message into package.
            if (length <= MaxDataLength)
            {
                this.SendPackage(0, message, 0, length);
                return;
            }

            int id = NextMessageId();
            if (id < 0)
            {
                id = -id;
            }

            int offset = 0;

            // For example, 20000 bytes go out as two 8188-byte packages with +id, then the
            // remaining 3624 with −id. At exactly 16376 bytes the loop stops with 8188 left, so
            // the final package is never empty.
            while (length > MaxDataLength)
            {
                this.SendPackage(id, message, offset, MaxDataLength);
                offset += MaxDataLength;
                length -= MaxDataLength;
            }

            this.SendPackage(-id, message, offset, length);
        }
    }
}
