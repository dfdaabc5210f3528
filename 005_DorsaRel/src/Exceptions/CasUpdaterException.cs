/*
 * Exception type with the four usual constructors: none, a message, a message with an inner cause,
 * and the protected one that rebuilds a serialized instance.
 */
using System;
using System.Runtime.Serialization;

namespace DorsaRel.Exceptions
{
    [Serializable]
    class CasUpdaterException : Exception
    {
        public CasUpdaterException()
        {}

        public CasUpdaterException(string message) : base(message)
        {}

        public CasUpdaterException(string message, Exception innerException) : base(message, innerException)
        {}

        protected CasUpdaterException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }
}
