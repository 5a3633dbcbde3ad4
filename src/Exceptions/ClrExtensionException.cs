using System;
using System.Runtime.Serialization;

namespace Cynorix.ClrExtension.Exceptions
{
    /// <summary>
    /// An exception of the target object on the other side of the pipe.
    /// </summary>
    [Serializable]
    internal class ClrExtensionException : Exception
    {
        public ClrExtensionException(string message)
            : base(message)
        {
        }

        public ClrExtensionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// A [Serializable] exception needs this constructor, or deserializing it throws.
        /// </summary>
        protected ClrExtensionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
