namespace Cynorix.ClrExtension.Common.Transporters.EnvelopeFormatters
{
using Cynorix.ClrExtension.Common.Logging;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.Utilities;
using Cynorix.ClrExtension.Interfaces;

internal delegate void ReceivedEnvelopeHandler(TransporterEnvelope envelope);

internal delegate void SendMessageHandler(byte[] buffer, int offset, int count);

internal delegate void SendPackageHandler(int id, byte[] buffer, int offset, int count);
}
