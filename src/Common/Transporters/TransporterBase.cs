/*
 * Pairs requests with responses over a transport channel and serves incoming requests.
 * ExecuteSynchroneousRequest stamps each request with a new MessageId, registers a pooled
 * ManualResetEvent under that id, sends the request, and blocks until OnResponseReceived stores
 * the matching response and sets the event. Incoming requests are queued on a thread group,
 * handled by the subclass's HandleRequest, and answered with the request's MessageId. A thrown
 * exception goes back as an InternalErrorResponse, which the requesting side rethrows as
 * RemoteCallException. StartListening must run before any traffic, since it sets the channel that
 * both paths use.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cynorix.ClrExtension.Common.Exceptions;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.Transporters;
using Cynorix.ClrExtension.Common.Transporters.NamedPipeTransporters;
using Cynorix.FrameComponent.Utilities;

#region HiddenProperty

using System.Diagnostics.CodeAnalysis;

#endregion

namespace Cynorix.ClrExtension.Common.Transporters
{
    internal abstract class TransporterBase : IDisposable
    {
        private readonly Dictionary<long, TransporterResponse> _responses;
        private readonly object _syncRoot;
        private readonly Dictionary<long, ManualResetEvent> _messageEvents;
        /// <summary>
        /// Static, so ids are unique across every transporter in the process. The Interlocked
        /// increment is needed because each instance locks a different _syncRoot.
        /// </summary>
        private static long _lastMessageId;
        private const int BackThreadCount = 16;

        private Pool<ManualResetEvent> _eventPool;

        private ITransportChannel _channel;
        private ThreadGroup _threadGroup;

        protected TransporterBase()
        {
            this._responses = new Dictionary<long, TransporterResponse>();
            this._syncRoot = new object();
            this._messageEvents = new Dictionary<long, ManualResetEvent>();
            this._eventPool = new Pool<ManualResetEvent>(() => new ManualResetEvent(false));
            this._threadGroup = new ThreadGroup(typeof(TransporterBase).Name, BackThreadCount);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected static ITransportChannelProvider GetChannelProvider()
        {
            // Every call returns a new named-pipe provider.
            return new NamedPipeChannelProvider();
        }

        /// <summary>
        /// Disposes the thread group and the event pool.
        /// </summary>
        /// <param name="disposing">Is disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The channel is not disposed here; TransporterClient disposes its own.
                if (this._threadGroup != null)
                {
                    this._threadGroup.Dispose();
                    this._threadGroup = null;
                }

                if (this._eventPool != null)
                {
                    this._eventPool.Dispose();
                    // A null pool is the disposed marker that OnRequestReceived checks.
                    this._eventPool = null;
                }
            }
        }

        protected void StartListening(ITransportChannel channel)
        {
            this._channel = channel;
            this._channel.StartListening(this.OnRequestReceived, this.OnResponseReceived);
        }

        /// <summary>
        /// Sends the request and waits for its response; an InternalErrorResponse is thrown as an exception.
        /// </summary>
        protected TResponse ExecuteSynchroneousRequest<TRequest, TResponse>(TRequest request)
            where TRequest : TransporterRequest
            where TResponse : TransporterResponse
        {
            var response = this.ExecuteSynchroneousRequest(request);
            var error = response as InternalErrorResponse;
            if (error != null)
            {
                throw new RemoteCallException(error.Message);
            }

            // Any response type other than TResponse makes this cast throw InvalidCastException.
            return (TResponse)response;
        }

        private TransporterResponse ExecuteSynchroneousRequest(TransporterRequest request)
        {
            ManualResetEvent responseEvent;
            lock (this._syncRoot)
            {
                request.MessageId = Interlocked.Increment(ref TransporterBase._lastMessageId);
                responseEvent = this._eventPool.GetInstance();
                // Pooled events may have been set by an earlier response, so each one starts
                // unsignaled.
                responseEvent.Reset();
                // Registered before sending so even a fast response finds its event;
                // OnResponseReceived indexes this dictionary directly.
                this._messageEvents.Add(request.MessageId, responseEvent);
            }

            try
            {
                this._channel.SendMessage(request);
            }
            catch
            {
                // No response will come: release the event that waits for it.
                lock (this._syncRoot)
                {
                    this._messageEvents.Remove(request.MessageId);
                    this._eventPool.ReleaseInstance(responseEvent);
                }

                throw;
            }

            // No timeout: the call blocks until the matching response arrives.
            responseEvent.WaitOne();
            TransporterResponse response;
            lock (this._syncRoot)
            {
                // The response is present because OnResponseReceived adds it before setting the
                // event, under the same lock.
                response = this._responses[request.MessageId];

                this._responses.Remove(request.MessageId);
                this._messageEvents.Remove(request.MessageId);

                this._eventPool.ReleaseInstance(responseEvent);
            }
            return response;
        }

        #region Event Handlers

        private void OnRequestReceived(TransporterRequest request)
        {
            // If Dispose Called.
            if (this._eventPool == null)
            {
                return;
            }

            // Handled off the channel's read callback, which starts the next read only after this
            // returns. A HandleRequest that itself waits for a response therefore doesn't stall
            // the reads that must deliver it.
            this._threadGroup.QueueUserWorkItem(this.OnRequestReceivedWorkItem, request);
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void OnRequestReceivedWorkItem(object state)
        {
            var request = (TransporterRequest)state;

            TransporterResponse response;
            try
            {
                response = this.HandleRequest(request);
            }
            catch (Exception e)
            {
                response = new InternalErrorResponse(e);
            }

            // Copies the id so the requesting side's OnResponseReceived finds its waiting event.
            response.MessageId = request.MessageId;
            this._channel.SendMessage(response);
        }

        protected abstract TransporterResponse HandleRequest(TransporterRequest request);

        #endregion

        private void OnResponseReceived(TransporterResponse response)
        {
            lock (this._syncRoot)
            {
                this._responses.Add(response.MessageId, response);
                // The response is stored before the event is set, so the waiter never wakes to a
                // missing entry.
                this._messageEvents[response.MessageId].Set();
            }
        }
    }
}
