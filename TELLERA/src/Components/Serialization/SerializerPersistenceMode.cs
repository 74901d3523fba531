namespace TELLERA.Components.Serialization
{
    using log4net;
    using Formatter = TELLERA.Utils.Registry.Serialization.IFormatter;

    /// <summary>
    /// Levels of persistence for a encoded object.  Hint:  Use the named enum instead of its internal value.
    /// </summary>
    public enum SerializerPersistenceMode
    {
        /// <summary>
        /// Visible is 0, the value of an unset field of this type.
        /// </summary>
        Visible = 0,
        Hidden = 1,
        Content = 2,
    }
}
