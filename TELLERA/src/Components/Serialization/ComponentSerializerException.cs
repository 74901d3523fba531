/*
 * Exception type for component serialization failures, offering the usual message and
 * inner-exception constructors plus the serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace TELLERA.Components.Serialization
{
    [Serializable]
    public class ComponentSerializerException : Exception
    {
        public ComponentSerializerException()
        {
        }

        public ComponentSerializerException(string message) : base(message)
        {
        }

        public ComponentSerializerException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Called when deserializing; the base constructor restores the message and inner exception
        /// from info.
        /// </summary>
        protected ComponentSerializerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
