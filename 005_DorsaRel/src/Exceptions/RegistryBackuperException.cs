/*
 * Exception type with the four usual constructors: none, a message, a message with an inner cause,
 * and the protected one that rebuilds an instance from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace DorsaRel.Exceptions
{
    [Serializable]
    class RegistryBackuperException : Exception
    {
        public RegistryBackuperException()
        {}

        public RegistryBackuperException(string message) : base(message)
        {}

        public RegistryBackuperException(string message, Exception innerException) : base(message, innerException)
        {}

        protected RegistryBackuperException(SerializationInfo info, StreamingContext context) : base(info, context)
        {}
    }
}
