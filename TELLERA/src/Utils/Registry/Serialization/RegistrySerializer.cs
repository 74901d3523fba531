using System;
using System.Collections;
using System.Reflection;
using System.Globalization;

using Microsoft.Win32;

namespace TELLERA.Utils.Registry.Serialization
{
    /// <summary>
    /// Serializes the public fields and properties of a type to and from the registry.
    /// </summary>
    public class RegistrySerializer
    {
        ///<summary>
        ///Hashtable on type to map each primitive to an instance of a
        ///subclass of the IFormatter interface.  This hashtable is
        ///used to initialize the main hastable in the serializer
        ///class.
        ///</summary>
        static readonly private Hashtable typesToFormatters;

        static RegistrySerializer()
        {
            typesToFormatters = new Hashtable();

            DefaultPrimitivesFormatter dpf = new DefaultPrimitivesFormatter();
            typesToFormatters[typeof(int)] = dpf;
            typesToFormatters[typeof(long)] = dpf;
            typesToFormatters[typeof(float)] = dpf;
            typesToFormatters[typeof(double)] = dpf;
            typesToFormatters[typeof(bool)] = dpf;
            typesToFormatters[typeof(Enum)] = dpf;
            typesToFormatters[typeof(string)] = dpf;

            typesToFormatters[typeof(DateTime)] = new DefaultDateTimeFormatter();

            typesToFormatters[typeof(Guid)] = new DefaultGuidFormatter();
        }


        ///<summary>
        ///Hashtable containing all data about how type are to be
        ///serialized.  Keys are string representations of type
        ///names, values are SerializationInfo instances.
        ///</summary>
        private readonly Hashtable _serializables = new Hashtable(31);

        ///<summary>
        ///Hashtable mapping types to instances of the IFormatter
        ///subclass
        ///</summary>
        private readonly Hashtable _formatters = new Hashtable(typesToFormatters);

        ///<summary>The type this RegistrySerializer instance has been
        ///initialized to serialize/deserialze.
        ///</summary>
        private readonly System.Type _type;

        ///<summary>Creates a serializer for the given type using the default formatters.</summary>
        /// <param name="type">The type to serialize and deserialize.</param>
        public RegistrySerializer(System.Type type)
        {
            _type = type;
            FindSerializables();
        }

        ///<summary>Overloaded constructor to initialize the internal
        ///_formatter hashtables for primitve types to formatters.  This
        ///may be used to actually instantiate a new instance of a
        ///RegistrySerializer for an internal type.</summary>
        ///<param name="type"><para>The type to instance a new serializer
        ///for.</para></param>
        ///<param name="formatters"><para>Hastable that maps primitive types to
        ///instances of a subclass of the IFormatter interface.</para></param>
        private RegistrySerializer(System.Type type, Hashtable formatters) : this(type)
        {
            _formatters = new Hashtable(formatters); //copy ctor for hashtable
        }

        ///<summary>
        ///SetFormatter allows you to add or replace the IFormatter instance
        ///in the table of formatters.  The Type passed as the key will be
        ///matched by .IsAssignableFrom, so base classes will match any subclasses
        ///(e.g. Enums) if their is not a specific match for the type.
        ///</summary>
        ///<param name="type"><para>The type the formatter is to be used for.  Use System.Enum as a base class match
        ///for Enum Types that don't have a specific formatter.</para></param>
        ///<param name="formatter"><para>Instance of the implementation of IFormatter to use for the given type.</para></param>
        ///<returns>void</returns>
        public void SetFormatter(System.Type type, IFormatter formatter)
        {
            if (type == null)
                throw new ArgumentNullException("type", "type cannot be null");
            if (formatter == null)
                throw new ArgumentNullException("formatter", "formatter cannot be null");

            _formatters[type] = formatter;
        }

        ///<summary>
        ///Serializes all of the fields and properties of an object to 
        ///a subkey of the given registry key.  
        ///</summary>
        ///<param name="obj"><para>The object to be serialized to the registry.
        ///</para></param>
        ///<param name="rootKey"><para>The registry key under which serialization
        ///is to occur.  This key must be open before calling Serialize().
        ///</para></param>
        ///<param name="subKeyName"><para>The name to use for the subkey under rootKey.  Serialized values
        ///will be added to the subkey.  This parameter must not be null or 
        ///ana empty string.</para></param>
        ///<returns>void</returns>
        public void Serialize(object obj, RegistryKey rootKey, string subKeyName)
        {
            Serialize(obj, rootKey, subKeyName, true);
        }

        ///<summary>Serializes all of the fields and properties of an object to 
        ///a subkey of the given registry key and allows the caller to specify
        ///whether or not the registry key should be created if it does not 
        ///exist. 
        ///</summary>
        ///<param name="obj"><para>The object to be serialized to the registry.
        ///</para></param>
        ///<param name="rootKey"><para>The registry key under which serialization
        ///is to occur.  This key must be open before calling Serialize().
        ///</para></param>
        ///<param name="subKeyName"><para>The name to use for the subkey under rootKey.  Serialized values
        ///will be added to the subkey.  This parameter must not be null or 
        ///ana empty string.</para></param>
        ///<param name="createIfNecessary"><para>Specifies whether or not the registry key should
        ///be created if it does not exist.  If <b>true</b> is given, the registry key will be 
        ///created if it does not exist.  If <b>false</b> is given, the method will throw an exception
        ///if the registry key does not exist.</para></param>
        ///<returns>void</returns>
        public void Serialize(object obj, RegistryKey rootKey, string subKeyName, bool createIfNecessary)
        {
            if (obj == null)
                throw new RegistrySerializationException("obj is null");
            if (rootKey == null)
                throw new RegistrySerializationException("rootKey is null");
            if (subKeyName == null || subKeyName.Trim().Length == 0)
                throw new RegistrySerializationException("subKeyName is null or 0 length");

            if (obj.GetType() != _type)
                throw new RegistrySerializationException(
                    string.Format("Type mismatch -- obj type is {0}, serializer type is {1}."
                    , obj.GetType().Name, _type.Name));

            // Make sure subkey exists.
            RegistryKey subKey = rootKey.OpenSubKey(subKeyName, true);
            if (subKey == null)
            {
                if (createIfNecessary)
                {
                    try
                    {
                        subKey = rootKey.CreateSubKey(subKeyName);
                        if (subKey == null)
                            throw new RegistrySerializationException(string.Format("Registry key {0}\\{1} did not exist and could not be created.",
                                rootKey.Name, subKeyName));
                    }
                    catch (Exception e)
                    {
                        throw new RegistrySerializationException(
                            string.Format("Registry key {0}\\{1} did not exist and could not be created.",
                            rootKey.Name, subKeyName), e);
                    }
                }
                else
                    throw new RegistrySerializationException(
                        string.Format("Registry key {0}\\{1} does not exist.",
                        rootKey.Name, subKeyName));
            }

            // call overloaded version of Serialize with registry key
            Serialize(obj, subKey);
            // Written through at once, as Windows does (Mono keeps the key's file dirty for a few
            // seconds), so a process started next reads the object.
            subKey.Flush();
        }

        ///<summary>
        ///Serializes all of the fields and properties of an object to 
        ///the given registry key.  
        ///</summary>
        ///<param name="obj"><para>The object to be serialized to the registry.
        ///</para></param>
        ///<param name="rootKey"><para>The registry key under which serialization
        ///is to occur.  This key must be open before calling Serialize().
        ///</para></param>
        ///<returns>void</returns>
        public void Serialize(object obj, RegistryKey rootKey)
        {
            if (obj == null)
                throw new RegistrySerializationException("obj is null");
            if (rootKey == null)
                throw new RegistrySerializationException("rootKey is null");

            if (obj.GetType() != _type)
                throw new RegistrySerializationException(
                    string.Format("Type mismatch -- obj type is {0}, serializer type is {1}."
                    , obj.GetType().Name, _type.Name));

            foreach (MemberInfo mi in _type.GetMembers(BindingFlags.Instance | BindingFlags.Public))
            {
                // serializable members can only be fields or properties
                if (mi.MemberType == MemberTypes.Field || mi.MemberType == MemberTypes.Property)
                {
                    SerializationInfo si = (SerializationInfo)_serializables[mi.Name];

                    // don't serialize read-only props and fields
                    if (si != null && si.canRead)
                    {
                        object val;

                        PropertyInfo pi = mi as PropertyInfo;
                        if (pi != null)
                        {
                            PropertyInfo transPi = pi;
                            val = transPi.GetValue(obj, null);
                        }
                        else
                        {
                            FieldInfo fi = (FieldInfo)mi;
                            val = fi.GetValue(obj);
                        }
                        SerializeValue(val, si, rootKey);
                    }
                }
            }
        }

        ///<summary>
        ///Deserializes a stored representation of an object of a given type from
        ///a subkey of the given registry key.  If the subkey does not exist
        ///or the type is not default constructible, null will be returned.</summary>
        ///<param name="rootKey"><para>RegisterKey class instance containing the
        ///subkey under which the serialized data to be deserialized is contained.
        ///This key must be open for reading prior to the call.
        ///</para></param>
        ///<param name="subKeyName"><para>The name of the subkey under rootKey
        ///containing the serialized data.
        ///</para></param>
        ///<returns>Object (either a type or value, depending on the designated type.
        ///<para>NOTE:</para> because calling Dispose on a RegistryKey will
        ///recursively close child keys opened on that key, you <b>must</b> read
        ///all data from the registry <b>before</b> making a call to this routine.
        ///If you routine looks like
        ///<code>
        ///RegisryKey root = registry.OpenKey("HKLM\\MyKey", false);
        ///root.OpenSubkey("child1");
        ///root.OpenSubkey("child2");
        ///RegistrySerializer ser = new RegisrySerializer(typeof(Mytype));
        ///object deserializedObject = ser.Deserialize(root.OpenSubkey("child1");
        ///string anyOtherValue = root.GetValue("AnyValue");
        ///root.close();
        ///</code>
        ///The value anyOtherValue will be "" because it was opened after Deserialize()
        ///was called.  The code should (and must) be written like this:
        ///<code>
        ///RegisryKey root = registry.OpenKey("HKLM\\MyKey", false);
        ///root.OpenSubkey("child1");
        ///root.OpenSubkey("child2");
        ///RegistrySerializer ser = new RegisrySerializer(typeof(Mytype));
        ///RegistryKey child1 = root.OpenSubkey("child1");
        ///object deserializedObject = ser.Deserialize(child1);
        ///string anyOtherValue = root.GetValue("AnyValue");
        ///child1.close();
        ///root.close();
        ///</code>
        ///</returns>
        public object Deserialize(RegistryKey rootKey, string subKeyName)
        {
            if (rootKey == null || subKeyName == null)
                return null;

            return Deserialize(rootKey.OpenSubKey(subKeyName));
        }

        ///<summary>
        ///Deserializes a stored representation of an object of a given type from
        ///the given registry key.  If the subkey does not exist
        ///or the type is not default constructible, null will be returned.</summary>
        ///<param name="rootKey"><para>RegisterKey class instance containing the
        ///subkey under which the serialized data to be deserialized is contained.
        ///This key must be open for reading prior to the call.
        ///</para></param>
        ///<returns>Object (either a type or value, depending on the designated type.
        ///<para>NOTE:</para> because calling Dispose on a RegistryKey will
        ///recursively close child keys opened on that key, you <b>must</b> read
        ///all data from the registry <b>before</b> making a call to this routine.
        ///If you routine looks like
        ///<code>
        ///RegisryKey root = registry.OpenKey("HKLM\\MyKey", false);
        ///root.OpenSubkey("child1");
        ///root.OpenSubkey("child2");
        ///RegistrySerializer ser = new RegisrySerializer(typeof(Mytype));
        ///object deserializedObject = ser.Deserialize(root.OpenSubkey("child1");
        ///string anyOtherValue = root.GetValue("AnyValue");
        ///root.close();
        ///</code>
        ///The value anyOtherValue will be "" because it was opened after Deserialize()
        ///was called.  The code should (and must) be written like this:
        ///<code>
        ///RegisryKey root = registry.OpenKey("HKLM\\MyKey", false);
        ///root.OpenSubkey("child1");
        ///root.OpenSubkey("child2");
        ///RegistrySerializer ser = new RegisrySerializer(typeof(Mytype));
        ///RegistryKey child1 = root.OpenSubkey("child1");
        ///object deserializedObject = ser.Deserialize(child1);
        ///string anyOtherValue = root.GetValue("AnyValue");
        ///child1.close();
        ///root.close();
        ///</code>
        ///</returns>
        public object Deserialize(RegistryKey rootKey)
        {
            if (rootKey == null)
                return null;

            if (!IsTypeDefaultConstructable())
                throw new RegistrySerializationException(
                    string.Format("Type {0} is not default constructable.", _type.Name));

            ConstructorInfo ci = _type.GetConstructor(new Type[] { });

            if (ci == null)
                return null;

            object deserialized = ci.Invoke(new object[] { });

            foreach (MemberInfo mi in _type.GetMembers(BindingFlags.Instance | BindingFlags.Public))
            {
                // serializable members can only be fields or properties
                if (mi.MemberType == MemberTypes.Field || mi.MemberType == MemberTypes.Property)
                {
                    SerializationInfo si = (SerializationInfo)_serializables[mi.Name];

                    // don't deserialize read-only props and fields
                    if (si != null && si.canWrite)
                    {
                        object val = DeserializeValue(si, rootKey);
                        if (val != null)
                        {
                            PropertyInfo pi = mi as PropertyInfo;
                            if (pi != null)
                            {
                                PropertyInfo transPi = pi;
                                transPi.SetValue(deserialized, val, new object[] { });
                            }
                            else
                            {
                                FieldInfo fi = (FieldInfo)mi;
                                fi.SetValue(deserialized, val);
                            }

                        }
                    }
                }
            }
            return deserialized;
        }

        #region private methods

        ///<summary>
        ///Scans the _type Type to find all public properties and fields that are to be serialized
        ///and serializes information from the metadata about the way each is to be serialized.
        ///</summary>
        private void FindSerializables()
        {
            foreach (MemberInfo mi in _type.GetMembers(BindingFlags.Instance | BindingFlags.Public))
            {
                if (mi.MemberType == MemberTypes.Field || mi.MemberType == MemberTypes.Property)
                {
                    // anything with a RegistryIgnoreAttribute will not be serialized
                    object[] ignore = mi.GetCustomAttributes(typeof(RegistryIgnoreAttribute), true);
                    if (ignore.Length <= 0)
                        _serializables[mi.Name] = new SerializationInfo(mi);
                }
            }
        }
        ///<summary>Returns a boolean indicating whether or not the current instance of the
        ///serializer class can deserialize an instance of the current type.
        ///</summary>
        private bool IsTypeDefaultConstructable()
        {
            return _type.GetConstructor(new System.Type[] { }) != null;
        }

        ///<summary>
        ///Writes a single member value under the given registry key.
        ///</summary>
        private void SerializeValue(object val, SerializationInfo si, RegistryKey key)
        {
            try
            {
                // remove the previous value and start over
                key.DeleteValue(si.serializationName);
            }
            catch (Exception)
            {
            }

            // serializing something we don't have a value for is a no-op
            // meaning the RegistryKey in the registry stays the same
            // (no new value is set)
            if (val == null)
                return;

            if (IsTypeArrayOrCollection(si.type))
                throw new RegistrySerializationException("Arrays and collections are not supported yet.");

            if (IsKnownFormattable(si.type))
                key.SetValue(si.serializationName, FormatKnownFormattable(val));
            else
            {
                RegistrySerializer ser = new RegistrySerializer(si.type, _formatters);
                ser.Serialize(val, key, si.serializationName);
            }
        }

        ///<returns>object.  This may either be the deserialized type or the
        ///object itself.</returns>
        private object DeserializeValue(SerializationInfo si, RegistryKey key)
        {
            if (IsKnownFormattable(si.type))
            {
                object rawVal = key.GetValue(si.serializationName);
                if (rawVal == null)
                    return null;

                return ParseKnownFormattable(rawVal, si.type);
            }
            else
            {
                if (key.OpenSubKey(si.serializationName) == null)
                    return null;

                RegistrySerializer ser = new RegistrySerializer(si.type, _formatters);
                return ser.Deserialize(key, si.serializationName);
            }
        }

        ///<summary>Reports whether or not the given type is an array or a collection and needs to be
        ///serialized or deserialized in a special way.</summary>
        ///<param name="type"><para>the type to check to see if it is an array or a collection.</para></param>
        ///<returns><b>boolean</b>, true if array or collection, otherwise false.
        ///</returns>
        private bool IsTypeArrayOrCollection(System.Type type)
        {
            System.Type[] interfaces = type.GetInterfaces();
            foreach (System.Type i in interfaces)
            {
                if (i == typeof(System.Collections.ICollection))
                    return true;
            }

            for (System.Type baseType = type.BaseType; baseType != null; baseType = baseType.BaseType)
            {
                if (baseType == typeof(System.Array))
                    return true;
            }

            return false;
        }

        ///<summary>Determines whether or not this class can handle formatting the given type into
        ///a form acceptable for storage in the registry.</summary>
        ///<param name="type"><para>the type being evaluated for known formattability.</para></param>
        private bool IsKnownFormattable(System.Type type)
        {
            return GetFormatter(type) != null;
        }

        ///<summary>Given a type, returns the formatter for that type from the
        ///hashtable of formatters.
        ///<para>
        ///Note that for cases where the type passed is a subclass of another registerd
        ///type, the implementation will attempt to find a formatter for the subclass
        ///in addition to attempting to find a formatter for the base type.  A typical
        ///case where this is used is to register a base formatter for all enumeration
        ///types.  Since all enumerations are subclasses of the global base enumeration class,
        ///those types do not require  special formatters if they are specified at the
        ///top of the hierarchy.</para>
        ///</summary>
        ///<param name="type"><para>The type for which to find a formatter.</para></param>
        ///<returns>IFormatter instance.</returns>
        private IFormatter GetFormatter(System.Type type)
        {
            IFormatter fmt = (IFormatter)_formatters[type];
            if (fmt == null && type.BaseType == typeof(System.Enum))
                fmt = (IFormatter)_formatters[typeof(System.Enum)];
            return fmt;
        }

        private object FormatKnownFormattable(object val)
        {
            System.Type type = val.GetType();
            IFormatter fmt = GetFormatter(type);
            return fmt.Format(val, type);
        }

        private object ParseKnownFormattable(object val, System.Type type)
        {
            IFormatter fmt = GetFormatter(type);
            return fmt.Parse(val, type);
        }

        #endregion
    }

    ///<summary>
    ///Implementation of the IFormatter interface for handling
    ///C# primitive types.
    ///</summary>
    public class DefaultPrimitivesFormatter : IFormatter
    {
        public object Format(object o, System.Type type)
        {
            if (o == null)
                return null;

            if (type == typeof(int) || type == typeof(string))
                return o;
            if (type == typeof(float) || type == typeof(double))
                return Convert.ToString(o, CultureInfo.InvariantCulture);
            if (type == typeof(long) || type.BaseType == typeof(System.Enum))
                return o.ToString();
            if (type == typeof(bool))
                return ((bool)o == true) ? 1 : 0;

            // our caller is violating the rules
            return null;
        }

        public object Parse(object val, System.Type type)
        {
            // if the value is null (i.e. not in registry)
            // return default value
            if (val == null)
                return GetDefaultValue(type);

            try
            {
                if (type == typeof(int) || type == typeof(string))
                    return val;
                if (type == typeof(long))
                    return Int64.Parse((string)val);
                if (type == typeof(float))
                    return (float)ParseDouble((string)val);
                if (type == typeof(double))
                    return ParseDouble((string)val);
                if (type == typeof(bool))
                    return ((int)val == 0) ? false : true;
                if (type.BaseType == typeof(System.Enum))
                    return System.Enum.Parse(type, (string)val, true);
            }
            catch (Exception)
            {
                return GetDefaultValue(type);
            }
            throw new RegistrySerializationException("Got to end of parse()!");
        }

        ///<summary>Parses a stored floating point value, accepting values written in the current culture.</summary>
        private static double ParseDouble(string s)
        {
            double d;
            if (Double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            return Double.Parse(s, CultureInfo.CurrentCulture);
        }

        ///<summary>Returns the default value for a given type</summary>
        private object GetDefaultValue(System.Type type)
        {
            if (type == typeof(int))
                return 0;
            if (type == typeof(long))
                return (long)0;
            if (type == typeof(float))
                return (float)0.0;
            if (type == typeof(double))
                return 0.0;
            if (type == typeof(bool))
                return false;
            if (type.BaseType == typeof(System.Enum))
                return System.Enum.GetValues(type).GetValue(0);
            if (type == typeof(string))
                return null;

            throw new RegistrySerializationException("Got to end of getDefaultValue()!");
        }

    }


    public class DefaultDateTimeFormatter : IFormatter
    {
        public object Format(object o, System.Type type)
        {
            return ((System.DateTime)o).ToString("o");
        }

        public object Parse(object val, System.Type type)
        {
            try
            {
                System.DateTime retVal = System.DateTime.Parse((string)val);

                if (retVal.Kind == DateTimeKind.Unspecified)
                    retVal = DateTime.SpecifyKind(retVal, DateTimeKind.Local);

                return retVal;
            }
            catch (Exception)
            {
                return System.DateTime.MinValue;
            }
        }
    }

    public class DefaultGuidFormatter : IFormatter
    {
        public object Format(object o, System.Type type)
        {
            return ((Guid)o).ToString();
        }

        public object Parse(object val, System.Type type)
        {
            return new Guid((string)val);
        }
    }


    ///<summary>Stores information about how a field or property is serialized/deserialized
    ///</summary>
    class SerializationInfo
    {
        private string m_memberName;
        private string m_serializationName;
        private System.Type m_type;
        private bool m_canRead;
        private bool m_canWrite;

        public SerializationInfo(System.Reflection.MemberInfo mi)
        {
            Initialize(mi);
        }

        public string memberName{get{return m_memberName;}}
        public string serializationName{get{return m_serializationName;}}
        public System.Type type{get{return m_type;}}
        public bool canRead{get{return m_canRead;}}
        public bool canWrite{get{return m_canWrite;}}

        private void Initialize(System.Reflection.MemberInfo mi)
        {
            m_memberName = mi.Name;

            object[] serAttrs = mi.GetCustomAttributes(typeof(RegistryElementAttribute), false);
            if (serAttrs.Length > 0)
            {
                RegistryElementAttribute sa = (RegistryElementAttribute)serAttrs[0];
                m_serializationName = sa.name;
            }
            else
                m_serializationName = mi.Name;

            PropertyInfo pi = mi as PropertyInfo;
            if (pi != null)
            {
                PropertyInfo transPi = pi;
                m_canRead = transPi.CanRead;
                m_canWrite = transPi.CanWrite;
                m_type = transPi.PropertyType;
                return;
            }

            FieldInfo fi = (FieldInfo)mi;
            m_canRead = true;
            m_canWrite = true;
            m_type = fi.FieldType;
        }
    }
}
