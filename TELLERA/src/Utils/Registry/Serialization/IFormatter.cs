namespace TELLERA.Utils.Registry.Serialization
{
    using System;

    /// <summary>
    /// Used to format or parse binary fields in the registry into a different format.
    /// Objects using IFormatter can use it to tweak the default behavior of the associated RegistryKey.
    /// </summary>
    public interface IFormatter
    {
        /// <summary>
        /// This method formats the object into a registry compatible variable.
        /// </summary>
        /// <param name="obj">Object to transform.</param>
        /// <param name="type">Type object that this object has.  Passed separately for swiss cheese types that represent other types.</param>
        /// <returns>An object that represents the transformed object.</returns>
        object Format(object obj, Type type);

        /// <summary>
        /// This method parses the registry value and return the object that is intended to 
        /// be the property/key/value.  ex. Boolean, int, etc,.
        /// </summary>
        /// <param name="val">Value to transform.</param>
        /// <param name="type">Type object that this object has.  Passed separately for swiss cheese types that represent other types.</param>
        /// <returns>An object that represents the parsed object.</returns>
        object Parse(object val, Type type);
    }
}
