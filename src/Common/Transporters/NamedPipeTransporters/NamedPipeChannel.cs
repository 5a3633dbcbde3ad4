using System;
using System.IO;
using System.IO.Pipes;
using Cynorix.ClrExtension.Common.Messages;

#region HiddenProperty

using System.Diagnostics.CodeAnalysis;
using Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters;

#endregion

namespace Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters
{
    /// <summary>
    /// Base class for ITransportChannel implementations that use NamePipes for
    /// inter-process communications.
    /// </summary>
    internal abstract class NamedPipeChannel : IDisposable
    {
        /// <summary>
        /// Guards _formatter and _readBuffer, which disposal clears while a read or write may run
        /// on another thread.
        /// </summary>
        private readonly object _formatterLock = new object();
        private PipeStream _pipeStream;
        private byte[] _readBuffer;
        private EnvelopeFormatter _formatter;

        /// <summary>
        /// Handle receiving a request.
        /// </summary>
        /// <param name="request">Request received.</param>
        protected abstract void OnRequestReceived(TransporterRequest request);

        /// <summary>
        /// Handle receiving a response.
        /// </summary>
        /// <param name="response">Response received.</param>
        protected abstract void OnResponseReceived(TransporterResponse response);

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Dispose formatter.
        /// </summary>
        /// <param name="disposing">Is disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            this.DisposeEnvelopeFormatter();
        }

        /// <summary>
        /// Invokes dispose when pipe is closed.
        /// </summary>
        protected virtual void OnPipeClosed()
        {
            this.Dispose();
        }

        protected void StartListening(PipeStream pipeStream)
        {
            // Must come first, because it allocates _readBuffer that the first BeginRead uses.
            this.CreateEnvelopeFormatter();

            this._pipeStream = pipeStream;
            // Each read must receive a whole pipe message, since the buffer is sized to the
            // largest message the formatter sends.
            this._pipeStream.BeginRead(this._readBuffer, 0, this._readBuffer.Length, this.OnReadComplete, null);
        }

        protected void WriteObject(TransporterMessage message)
        {
            if (this._pipeStream == null)
            {
                throw new InvalidOperationException("Please starting listening before write object.!");
            }

            EnvelopeFormatter formatter;
            // The formatter is taken under the lock but used outside it. A null formatter means
            // the channel is disposed, and the message is dropped.
            lock (this._formatterLock)
            {
                formatter = this._formatter;
            }

            if (formatter != null)
            {
                formatter.SendEnvelope(TransporterEnvelope.Package(message));
            }
        }

        private void CreateEnvelopeFormatter()
        {
            lock (this._formatterLock)
            {
                this._formatter = new PackageEnvelopeFormatter(this.SendMessage, this.OnTransporterMessageReceived);
                this._readBuffer = new byte[this._formatter.MaxSendMessageLength];
            }
        }

        private void DisposeEnvelopeFormatter()
        {
            lock (this._formatterLock)
            {
                if (this._formatter != null)
                {
                    this._formatter.Dispose();
                    this._formatter = null;
                    this._readBuffer = null;
                }
            }
        }
        
        private void SendMessage(byte[] buffer, int offset, int count)
        {
            lock (this._formatterLock)
            {
                // A write after disposal is dropped; the write itself runs outside the lock.
                if (this._formatter == null)
                {
                    return;
                }
            }

            this._pipeStream.Write(buffer, offset, count);
        }

        private void OnTransporterMessageReceived(TransporterEnvelope envelope)
        {
            // Messages that are neither a request nor a response are ignored.
            TransporterMessage message = envelope.Unpackage();

            if (message is TransporterRequest)
            {
                this.OnRequestReceived((TransporterRequest)message);
            }
            else if (message is TransporterResponse)
            {
                this.OnResponseReceived((TransporterResponse)message);
            }
        }

        private void OnReadComplete(IAsyncResult asyncResult)
        {
            int readByteCount;
            try
            {
                readByteCount = this._pipeStream.EndRead(asyncResult);
            }
            catch (Exception e) when (e is ObjectDisposedException || e is OperationCanceledException || e is IOException)
            {
                // The channel was disposed or the pipe broke while the read was pending.
                readByteCount = 0;
            }

            // Zero bytes, or a failed EndRead, means the pipe has closed. The channel disposes
            // itself and the read loop ends.
            if (readByteCount == 0)
            {
                // An empty message was returned, so the pipe is broken.
                this.OnPipeClosed();
                return;
            }

            EnvelopeFormatter formatter;
            byte[] readBuffer;
            lock (this._formatterLock)
            {
                formatter = this._formatter;
                // Local copies, because a concurrent dispose sets the fields to null.
                readBuffer = this._readBuffer;
            }

            if (formatter == null)
            {
                // The channel was disposed after the read completed.
                return;
            }

            // A partial message throws and ends the read loop, because no further read is started.
            if (this._pipeStream.IsMessageComplete)
            {
                formatter.OnReceivedMessage(readBuffer, readByteCount);
            }
            else
            {
                // Should never receive a partial message on PNP since the buffer is >> Messages.
                // Code may not handle partial receives correctly as we don't save 
                // off the received message sizes/params.
                throw new InvalidOperationException("Every sent message should be less or equal to Buffer Size!");
            }

            // Checked again, because the channel may have been disposed while the message was
            // handled.
            lock (this._formatterLock)
            {
                if (this._formatter == null)
                {
                    return;
                }
            }

            // If Pipe is not connected, just return.
            if (!this._pipeStream.IsConnected)
            {
                return;
            }

            // Otherwise start the next read.
            try
            {
                // The next read starts only after the current message is handled, so messages are
                // processed one at a time and in order.
                this._pipeStream.BeginRead(this._readBuffer, 0, this._readBuffer.Length, this.OnReadComplete, null);
            }
            catch (ObjectDisposedException)
            {
                // This will happen if the stream is closed the period after the IsConnected check, and before the asynchronous read has completed.
                // Just catch and not rethrow.
            }
        }
    }
}
