/*
 * Wraps one TransporterMessage in a serializable envelope. Package stores the message reference
 * and Unpackage returns that same reference, so the message must serialize for the envelope to.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.Transporters
{
    /// <summary>
    /// What the envelope formatters ship across the pipe.
    /// </summary>
    [Serializable]
    internal class TransporterEnvelope
    {
        private TransporterMessage _message;

        public static TransporterEnvelope Package(TransporterMessage message)
        {
            return new TransporterEnvelope { _message = message };
        }

        public TransporterMessage Unpackage()
        {
            return this._message;
        }
    }
}
