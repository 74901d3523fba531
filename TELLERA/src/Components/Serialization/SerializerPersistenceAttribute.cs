using System;

namespace TELLERA.Components.Serialization
{
    /// <summary>
    /// Marks how a property is persisted by the ComponentSerializer.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SerializerPersistenceAttribute : Attribute
    {
        public SerializerPersistenceAttribute(SerializerPersistenceMode mode)
        {
            Mode = mode;
        }

        public SerializerPersistenceMode Mode { get; private set; }
    }
}
