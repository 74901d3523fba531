using System;

namespace TELLERA.Components.Serialization
{
    /// <summary>
    /// Names the string property that holds the type name (see
    /// ComponentSerializer.GetTypeProviderTypeName) of the value of the marked property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SerializerTypeProviderAttribute : Attribute
    {
        public SerializerTypeProviderAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }
}
