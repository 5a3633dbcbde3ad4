/*
 * Callback signatures: one receives a transporter envelope, the other two send a byte range given
 * as buffer, offset and count.
 */
namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
using Cynorix.ClrExtension.Common.Messages;

internal delegate void ReceivedEnvelopeHandler(TransporterEnvelope envelope);

internal delegate void SendMessageHandler(byte[] buffer, int offset, int count);

internal delegate void SendPackageHandler(int id, byte[] buffer, int offset, int count);
}
