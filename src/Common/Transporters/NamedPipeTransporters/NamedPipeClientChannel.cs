/*
 * Client end of a named pipe on the local machine. Connect blocks until the server pipe named by
 * serverId accepts the client, then switches the stream to message read mode. StartListening
 * stores the callbacks and hands the connected stream to the base read loop, so it must follow
 * Connect. Outgoing messages go through the base WriteObject; incoming requests and responses
 * reach the stored callbacks until Disconnect clears them.
 */
using System;
using System.IO.Pipes;

using Cynorix.ClrExtension.Common.Messages;


#region HiddenProperty

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters;

#endregion

namespace Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters
{
    /// <summary>
    /// Implementation of ITransportChannel for inter-process communications via named pipes.
    /// </summary>
    internal class NamedPipeClientChannel : NamedPipeChannel, ITransportClientChannel
    {
        private Action<TransporterRequest> _requestCallback;
        private Action<TransporterResponse> _responseCallback;
        private string _serverId;

        private NamedPipeClientStream _clientStream;
        private readonly object _clientStreamLock = new object();

        void ITransportClientChannel.Connect(string serverId)
        {
            Trace(@"Connect");

            this._serverId = serverId;
            this.CreateClientStream();
        }

        void ITransportClientChannel.Disconnect()
        {
            Trace(@"Disconnect");

            this.Dispose();

            // Any message handled after this point is dropped by the null checks in
            // OnRequestReceived and OnResponseReceived.
            this._requestCallback = null;
            this._responseCallback = null;
        }

        void ITransportChannel.StartListening(Action<TransporterRequest> requestCallback, Action<TransporterResponse> responseCallback)
        {
            Trace(@"StartListening");
            this._requestCallback = requestCallback;
            this._responseCallback = responseCallback;

            // _clientStream is set only by Connect.
            this.StartListening(this._clientStream);
        }

        void ITransportChannel.SendMessage(TransporterMessage message)
        {
            this.WriteObject(message);
        }

        protected override void Dispose(bool disposing)
        {
            Trace(@"Dispose");
            if (disposing)
            {
                // The stream is disposed before the base disposes the formatter. Repeat calls,
                // such as the one the base makes when the pipe closes, are harmless because both
                // disposals check for null.
                this.DisposeClientStream();
            }

            base.Dispose(disposing);
        }

        #region Receive data

        protected override void OnRequestReceived(TransporterRequest request)
        {
            if (this._requestCallback == null)
            {
                return;
            }

            this._requestCallback(request);
        }

        protected override void OnResponseReceived(TransporterResponse response)
        {
            if (this._responseCallback == null)
            {
                return;
            }

            this._responseCallback(response);
        }

        #endregion

        /// <summary>
        /// [Conditional] removes every call unless the "transporter" symbol is defined, and the
        /// body is empty either way.
        /// </summary>
        [Conditional(@"transporter")]
        private static void Trace(string format, params object[] args)
        {
        }

        private void CreateClientStream()
        {
            lock (this._clientStreamLock)
            {
                // "." is the local machine; Asynchronous lets the base read loop use BeginRead.
                this._clientStream = new NamedPipeClientStream(@".", this._serverId, PipeDirection.InOut, PipeOptions.Asynchronous);
                this._clientStream.Connect();

                // Must match the server's message transmission mode so each read returns one whole
                // package, which the base read loop checks through IsMessageComplete.
                this._clientStream.ReadMode = PipeTransmissionMode.Message;
            }
        }

        private void DisposeClientStream()
        {
            lock (this._clientStreamLock)
            {
                if (this._clientStream != null)
                {
                    this._clientStream.Dispose();
                    this._clientStream = null;
                }
            }
        }
    }
}
