/*
 * Frames serialized TransporterEnvelope objects for the named pipe. On the wire, each package is a
 * 4-byte big-endian id followed by at most MaxDataLength payload bytes, so a whole package fits
 * the 8192-byte buffer. To send, a subclass's SendEnvelope serializes with SerializeEnvelope and
 * hands chunks to SendPackage, which writes the id and payload into one shared buffer under a lock
 * and passes it to the send handler. To receive, the owner calls OnReceivedMessage with one raw
 * pipe message; the id is split off and passed with the payload to the subclass's
 * OnReceivedPackage, which ends in DeserializeEnvelope and so in the receive handler.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Cynorix.ClrExtension.Common.Messages;


#region HiddenProperty

using System.Diagnostics;
using Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters;

#endregion

namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
    /// <summary>
    /// Encapsulates functionality for shipping TransporterMessage objects across
    /// the named pipe.
    /// </summary>
    internal abstract class EnvelopeFormatter : IDisposable
    {
        /// <summary>
        /// Only the low 15 bits of the process id are kept, so after NextMessageId shifts them left
        /// by 16 the sign bit stays clear.
        /// </summary>
        private static readonly ushort ProcessId = (ushort)(Process.GetCurrentProcess().Id & 0x7FFF);
        /// <summary>
        /// The 8192-byte buffer minus the 4 id bytes written in front of every package.
        /// </summary>
        protected const int MaxDataLength = 8188;
        private const int BufferSize = 8192;

        private const int MessageIdLength = sizeof(int);
        /// <summary>
        /// Shared by every formatter in the process; only its low 16 bits reach an id, so ids from
        /// one process repeat after 65536 calls.
        /// </summary>
        private static int _messageId;

        private readonly SendMessageHandler _sendMessageHandler;
        private readonly ReceivedEnvelopeHandler _receivedEnvelopeHandler;
        /// <summary>
        /// A single buffer is reused for every outgoing package. _writeBufferLock serializes
        /// SendPackage so concurrent senders can't overwrite each other's bytes before the handler
        /// has written them.
        /// </summary>
        private readonly byte[] _writeBuffer;
        private readonly object _writeBufferLock;

        protected EnvelopeFormatter(SendMessageHandler sendMessageHandler, ReceivedEnvelopeHandler receivedEnvelopeHandler)
        {
            if (sendMessageHandler == null)
            {
                throw new ArgumentNullException("sendMessageHandler");
            }

            if (receivedEnvelopeHandler == null)
            {
                throw new ArgumentNullException("receivedEnvelopeHandler");
            }

            this._sendMessageHandler = sendMessageHandler;
            this._receivedEnvelopeHandler = receivedEnvelopeHandler;
            this._writeBuffer = new byte[BufferSize];
            this._writeBufferLock = new object();
        }

        public abstract void SendEnvelope(TransporterEnvelope envelope);
        
        public void Dispose()
        {
            this.Dispose(true);
        }

        public virtual int MaxSendMessageLength
        {
            get
            {
                // NamedPipeChannel sizes its read buffer from this value, which is the largest
                // package SendPackage can produce.
                return BufferSize;
            }
        }

        public void OnReceivedMessage(byte[] buffer, int length)
        {
            // length includes the 4 id bytes, so the payload is length − 4 bytes starting at
            // offset 4.
            int id = ReadIntFromByteArray(buffer);
            this.OnReceivedPackage(id, buffer, MessageIdLength, length - MessageIdLength);
        }

        protected abstract void OnReceivedPackage(int id, byte[] buffer, int offset, int count);

        protected static int NextMessageId()
        {
            // & binds tighter than |. For example, process id 0x12345 keeps 0x2345 and counter
            // 0x10001 keeps 0x0001, giving 0x23450001.
            return ProcessId << 16 | Interlocked.Increment(ref _messageId) & 0xFFFF;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected void SendPackage(int id, byte[] buffer, int offset, int count)
        {
            lock (this._writeBufferLock)
            {
                WriteIntToByteArray(this._writeBuffer, id);
                // count must not exceed MaxDataLength, otherwise BlockCopy throws because the
                // payload would run past the end of the 8192-byte buffer.
                Buffer.BlockCopy(buffer, offset, this._writeBuffer, MessageIdLength, count);
                this._sendMessageHandler(this._writeBuffer, 0, count + MessageIdLength);
            }
        }
        
        protected static void SerializeEnvelope(Stream stream, TransporterEnvelope envelope)
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, envelope);
        }

        protected void DeserializeEnvelope(Stream stream)
        {
            var formatter = new BinaryFormatter();
            var envelope = (TransporterEnvelope)formatter.Deserialize(stream);
            // Runs the handler given at construction, on the thread that delivered the package.
            this._receivedEnvelopeHandler(envelope);
        }

        private static void WriteIntToByteArray(byte[] buffer, int value)
        {
            // Most significant byte first; ReadIntFromByteArray reverses this.
            buffer[0] = (byte)((value >> 24) & 0xFF);
            buffer[1] = (byte)((value >> 16) & 0xFF);
            buffer[2] = (byte)((value >> 8) & 0xFF);
            buffer[3] = (byte)((value >> 0) & 0xFF);
        }

        private static int ReadIntFromByteArray(byte[] buffer)
        {
            // For example, bytes 12 34 56 78 (hex) give 0x12345678.
            return ((((buffer[0] << 8) | buffer[1]) << 8) | buffer[2]) << 8 | buffer[3];
        }
    }
}
