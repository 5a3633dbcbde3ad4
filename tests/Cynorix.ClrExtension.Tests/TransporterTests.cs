/*
 * Tests PackageEnvelopeFormatter on its own, with each sender wired straight into a receiver, and
 * tests TransporterBase over an InMemoryChannel pair. The checks cover splitting and reassembly of
 * large messages, an exception from a receiver's handler, concurrent requests matched to their own
 * responses, and an exception from a request handler coming back as RemoteCallException.
 * Reflection checks that no per-message state is left behind afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Cynorix.ClrExtension.Common.Exceptions;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.Transporters;
using Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters;
using Xunit;

namespace Cynorix.ClrExtension.Tests
{
    public class TransporterTests
    {
        [Fact]
        public void MessagesOverOnePackageArriveWholeInPackagesOfAtMost8192Bytes()
        {
            var packageSizes = new List<int>();
            var received = new List<TransporterMessage>();
            // The receiver never sends anything; it only collects the unpacked messages.
            var receiver = new PackageEnvelopeFormatter((buffer, offset, count) => { }, envelope => received.Add(envelope.Unpackage()));
            var sender = new PackageEnvelopeFormatter(
                (buffer, offset, count) =>
                {
                    packageSizes.Add(count);
                    // Each package goes straight into the receiver on the same thread, so
                    // everything has arrived by the time SendEnvelope returns.
                    receiver.OnReceivedMessage(buffer.Skip(offset).Take(count).ToArray(), count);
                },
                envelope => { });
            // 20000 bytes holding 0..255 over and over, since the cast wraps around. At no more
            // than 8192 bytes per package, the payload alone needs at least 3 packages (20000 /
            // 8192 ≈ 2.44), and the culture request adds at least 1, which gives the minimum of 4
            // checked below.
            var payload = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();

            sender.SendEnvelope(TransporterEnvelope.Package(new ChangeCultureRequest { CultureName = "de-DE" }));
            sender.SendEnvelope(TransporterEnvelope.Package(new InvokeMethodRequest(null, new MethodReference(MethodType.Normal, "Write"), new[] { ParameterCarrier.Create(payload) })));

            Assert.True(packageSizes.Count >= 4);
            Assert.All(packageSizes, size => Assert.InRange(size, 1, 8192));
            Assert.Equal("de-DE", ((ChangeCultureRequest)received[0]).CultureName);
            Assert.Equal(payload, ParameterCarrier.Resolve(((InvokeMethodRequest)received[1]).ParameterCarriers[0]));

            var refusingReceiver = new PackageEnvelopeFormatter((buffer, offset, count) => { }, envelope => { throw new InvalidOperationException("Refused."); });
            var refusedSender = new PackageEnvelopeFormatter((buffer, offset, count) => refusingReceiver.OnReceivedMessage(buffer.Skip(offset).Take(count).ToArray(), count), envelope => { });
            // The handler's exception travels back through the synchronous delegate chain and out
            // of SendEnvelope.
            Assert.Throws<InvalidOperationException>(() => refusedSender.SendEnvelope(TransporterEnvelope.Package(new InvokeMethodRequest(null, new MethodReference(MethodType.Normal, "Write"), new[] { ParameterCarrier.Create(payload) }))));
            // No partial read stream for the refused message is kept afterwards.
            Assert.Empty((IDictionary)typeof(PackageEnvelopeFormatter).GetField("_readStreams", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(refusingReceiver));
        }

        [Fact]
        public async Task RequestsInFlightOnTwoThreadsEachGetTheirOwnResponse()
        {
            // Each handler signals and then waits for the other, so HandledTogether is true only
            // if both requests are inside HandleRequest at the same time.
            var bothArrived = new CountdownEvent(2);
            InMemoryChannel serverEnd;
            var client = EchoTransporter.CreatePair(bothArrived, out serverEnd);

            var responses = await Task.WhenAll(
                Task.Run(() => client.Send(new EchoRequest { Value = 1 })),
                Task.Run(() => client.Send(new EchoRequest { Value = 2 })));

            // WhenAll keeps task order, so 10 and 20 show that each caller got the response to its
            // own request (Value × 10).
            Assert.Equal(new[] { 10, 20 }, responses.Select(response => response.Value));
            Assert.All(responses, response => Assert.True(response.HandledTogether));
        }

        [Fact]
        public void FailingHandlerIsThrownToTheCallerWithItsMessage()
        {
            InMemoryChannel serverEnd;
            var client = EchoTransporter.CreatePair(new CountdownEvent(1), out serverEnd);

            // The failing request throws before Signal, so a count of 1 is never used up.
            var exception = Assert.Throws<RemoteCallException>(() => client.Send(new EchoRequest { Value = 3, Fail = true }));
            serverEnd.Dispose();
            // Disposing the server end completed its queue, so this send fails at once with
            // InvalidOperationException from the channel.
            Assert.Throws<InvalidOperationException>(() => client.Send(new EchoRequest { Value = 4 }));

            Assert.Equal("Echo refused 3.", exception.Message);
            // Neither the failed request nor the send that threw left a pending entry waiting for
            // a response.
            Assert.Empty((IDictionary)typeof(TransporterBase).GetField("_messageEvents", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(client));
        }

        /// <summary>
        /// Messages go through the binary formatter, so they must be serializable.
        /// </summary>
        [Serializable]
        internal class EchoRequest : TransporterRequest
        {
            public int Value { get; set; }

            public bool Fail { get; set; }
        }

        [Serializable]
        internal class EchoResponse : TransporterResponse
        {
            public int Value { get; set; }

            public bool HandledTogether { get; set; }
        }

        private class EchoTransporter : TransporterBase
        {
            /// <summary>
            /// Both ends share this event, but only the server end receives requests, so only its
            /// HandleRequest touches it.
            /// </summary>
            private readonly CountdownEvent _bothArrived;

            private EchoTransporter(ITransportChannel channel, CountdownEvent bothArrived)
            {
                this._bothArrived = bothArrived;
                this.StartListening(channel);
            }

            public static EchoTransporter CreatePair(CountdownEvent bothArrived, out InMemoryChannel serverEnd)
            {
                InMemoryChannel clientEnd;
                InMemoryChannel.CreatePair(out clientEnd, out serverEnd);
                // The server transporter listens on serverEnd and answers what the client sends.
                new EchoTransporter(serverEnd, bothArrived);
                return new EchoTransporter(clientEnd, bothArrived);
            }

            public EchoResponse Send(EchoRequest request)
            {
                // Blocks until the response matching this request arrives.
                return this.ExecuteSynchroneousRequest<EchoRequest, EchoResponse>(request);
            }

            protected override TransporterResponse HandleRequest(TransporterRequest request)
            {
                var echo = (EchoRequest)request;
                if (echo.Fail)
                {
                    // The exception leaves HandleRequest, and its message reaches the caller
                    // unchanged in the RemoteCallException.
                    throw new InvalidOperationException("Echo refused " + echo.Value + ".");
                }

                this._bothArrived.Signal();
                var together = this._bothArrived.Wait(TimeSpan.FromSeconds(10));
                // For example, Value 2 is answered with 20.
                return new EchoResponse { Value = echo.Value * 10, HandledTogether = together };
            }
        }
    }
}
