/*
 * Carries the outcome of a remote call back over the pipe: either a return value with by-ref
 * parameter values, or an exception. ExceptionInfo keeps the exception's type name and message as
 * plain strings and its BinaryFormatter image as bytes. Resolve can therefore return null when the
 * image is missing or cannot be restored, and the caller still has the text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Cynorix.ClrExtension.Common.Messages
{
    [Serializable]
    internal class InvokeResult
    {
        public InvokeResult()
        {
        }

        /// <summary>
        /// Leaves ReturnValue and ByRefParameters null, so Exception is the only part that is
        /// filled.
        /// </summary>
        public InvokeResult(ExceptionInfo exception)
        {
            this.Exception = exception;
        }

        public InvokeResult(ParameterCarrier returnValue, List<ParameterCarrier> byRefParameters)
        {
            this.ReturnValue = returnValue;
            this.ByRefParameters = byRefParameters;
        }

        public ParameterCarrier ReturnValue { get; private set; }

        public List<ParameterCarrier> ByRefParameters { get; private set; }

        public ExceptionInfo Exception { get; private set; }
    }

    /// <summary>
    /// An exception thrown on one side, kept serialized so that the other side can tell when it cannot restore it.
    /// </summary>
    [Serializable]
    internal class ExceptionInfo
    {
        /// <summary>
        /// Stays null when serialization in Create failed, and Resolve then returns null.
        /// </summary>
        private byte[] _serializedException;

        public string ExceptionType { get; private set; }

        public string Message { get; private set; }

        public static ExceptionInfo Create(Exception exception)
        {
            var info = new ExceptionInfo { ExceptionType = exception.GetType().AssemblyQualifiedName, Message = exception.Message };
            try
            {
                using (var stream = new MemoryStream())
                {
                    new BinaryFormatter().Serialize(stream, exception);
                    info._serializedException = stream.ToArray();
                }
            }
            catch (Exception)
            {
                // Not serializable: the other side gets the type and the message only.
            }

            return info;
        }

        public static Exception Resolve(ExceptionInfo info)
        {
            if (info == null || info._serializedException == null)
            {
                return null;
            }

            try
            {
                using (var stream = new MemoryStream(info._serializedException))
                {
                    // The as cast yields null when the bytes restore to something other than an
                    // Exception.
                    return new BinaryFormatter().Deserialize(stream) as Exception;
                }
            }
            catch (Exception)
            {
                // A missing assembly or damaged bytes end as null here rather than as an exception
                // on this side.
                return null;
            }
        }
    }
}
