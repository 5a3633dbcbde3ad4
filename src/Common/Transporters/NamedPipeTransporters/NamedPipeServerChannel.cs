/*
 * Server end of a named pipe that accepts one client. Start creates a single-instance,
 * message-mode pipe and waits for a client asynchronously. StartListening may arrive before or
 * after the client connects: under _serverStreamLock it either starts the base read loop at once
 * or sets _listeningRequested, so that OnClientConnected starts it later. When the base read loop
 * finds the pipe closed, the channel clears _clientConnected, raises ClientDisconnected and then
 * disposes itself.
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
    /// The server-side implementation of NamedPipe based channel.
    /// </summary>
    internal class NamedPipeServerChannel : NamedPipeChannel, ITransportServerChannel
    {
        private bool _clientConnected;
        private bool _listeningRequested;

        private NamedPipeServerStream _serverStream;
        private readonly object _serverStreamLock = new object();

        private Action<TransporterRequest> _requestCallback;
        private Action<TransporterResponse> _responseCallback;
        public event Action ClientDisconnected;

        void ITransportChannel.SendMessage(TransporterMessage message)
        {
            this.WriteObject(message);
        }

        void ITransportChannel.StartListening(Action<TransporterRequest> requestCallback, Action<TransporterResponse> responseCallback)
        {
            Trace(@"StartListening");
            this._requestCallback = requestCallback;
            this._responseCallback = responseCallback;

            lock (this._serverStreamLock)
            {
                if (this._clientConnected)
                {
                    this.StartListening(this._serverStream);
                }
                else
                {
                    // OnClientConnected picks this up once a client arrives.
                    this._listeningRequested = true;
                }
            }
        }

        void ITransportServerChannel.Shutdown()
        {
            Trace(@"Shutdown");
            this.Dispose();
        }

        string ITransportServerChannel.Start()
        {
            // A fresh GUID string names the pipe; the caller must pass it to the client's Connect.
            var serverId = Guid.NewGuid().ToString();
            ((ITransportServerChannel)this).Start(serverId);
            return serverId;
        }

        void ITransportServerChannel.Start(string presetServerId)
        {
            Trace(@"Start");
            lock (this._serverStreamLock)
            {
                // One instance means one client per channel. Message mode pairs with the client's
                // ReadMode, so each write arrives as one message.
                this._serverStream = new NamedPipeServerStream(presetServerId, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            }

            // Both flags start false for this pipe, so a StartListening made before this Start is
            // not carried over.
            this._clientConnected = false;
            this._listeningRequested = false;
            // OnClientConnected runs on another thread when the wait ends.
            this._serverStream.BeginWaitForConnection(this.OnClientConnected, null);
        }

        #region Receive data

        protected override void Dispose(bool disposing)
        {
            Trace(@"Dispose");
            if (disposing)
            {
                this.DisposeServerStream();
            }

            base.Dispose(disposing);
        }

        protected override void OnRequestReceived(TransporterRequest request)
        {
            // Not null here, because StartListening stores both callbacks before the base read
            // loop can start.
            this._requestCallback(request);
        }

        protected override void OnResponseReceived(TransporterResponse response)
        {
            this._responseCallback(response);
        }

        protected override void OnPipeClosed()
        {
            Trace(@"OnPipeClosed");
            // The flag is cleared and subscribers are told before the base disposes the stream and
            // the formatter.
            this._clientConnected = false;
            this.InvokeClientDisconnected();
            base.OnPipeClosed();
        }

        #endregion

        [Conditional(@"transporter")]
        private static void Trace(string format, params object[] args)
        {
        }

        private void DisposeServerStream()
        {
            lock (this._serverStreamLock)
            {
                if (this._serverStream != null)
                {
                    this._serverStream.Dispose();
                    this._serverStream = null;
                }
            }
        }

        private void InvokeClientDisconnected()
        {
            // Copied to a local so a handler removed between the check and the call can't leave a
            // null delegate to invoke.
            Action disconnected = this.ClientDisconnected;
            if (disconnected != null)
            {
                disconnected();
            }
        }

        private void OnClientConnected(IAsyncResult asyncResult)
        {
            lock (this._serverStreamLock)
            {
                if (this._serverStream == null)
                {
                    // Shutdown disposed the stream while the server was waiting for a client.
                    return;
                }

                // This runs under the same lock as StartListening, so exactly one of the two sees
                // the client as connected and starts the read loop.
                this._serverStream.EndWaitForConnection(asyncResult);
                this._clientConnected = true;

                if (this._listeningRequested)
                {
                    this.StartListening(this._serverStream);
                    this._listeningRequested = false;
                }
            }
        }
    }
}
