using System;
using System.Runtime.Serialization;

namespace Cynorix.ClrExtension.Common.Exceptions
{
    /// <summary>
    /// A call across the pipe could not be carried out.
    /// </summary>
    [Serializable]
    internal class RemoteCallException : Exception
    {
        public RemoteCallException(string message)
            : base(message)
        {
        }

        public RemoteCallException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected RemoteCallException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
