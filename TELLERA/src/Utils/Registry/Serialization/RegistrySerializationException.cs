using System;

namespace TELLERA.Utils.Registry.Serialization
{
    /// <summary>
    /// Thrown when an object cannot be written to or read from the registry.
    /// </summary>
    [Serializable]
    public class RegistrySerializationException : Exception
    {
        public RegistrySerializationException(string message) : base(message)
        {
        }

        public RegistrySerializationException(string message, Exception innerException) : base(message, innerException)
        {
        }

    }
}
