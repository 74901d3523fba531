using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace TELLERA.Components.Serialization
{
    /// <summary>
    /// Writes an object to XML and reads it back: an element per public property that can be read
    /// and written, in an element named after the type. Hidden properties are left out; Content
    /// ones are written even when read-only and read back into the object they already hold.
    /// Lists hold an Item element per entry. A value whose type is not the declared one carries
    /// its type in a "type" attribute, unless a SerializerTypeProvider property names it.
    /// </summary>
    public class ComponentSerializer
    {
        private const string ItemElement = "Item";
        private const string TypeAttribute = "type";

        private readonly Type m_type;

        public ComponentSerializer(Type type)
        {
            m_type = type;
        }

        public static string GetTypeProviderTypeName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        public void Serialize(Stream stream, object obj)
        {
            XElement root = new XElement(XmlConvert.EncodeName(m_type.Name));
            try
            {
                Write(root, obj, m_type);
            }
            catch (Exception ex)
            {
                throw new ComponentSerializerException("Could not serialize " + m_type.Name, ex);
            }
            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                root.Save(writer);
            }
        }

        public object Deserialize(Stream stream)
        {
            try
            {
                return Read(XElement.Load(stream), m_type, null);
            }
            catch (Exception ex)
            {
                throw new ComponentSerializerException("Could not deserialize " + m_type.Name, ex);
            }
        }

        private static SerializerPersistenceMode ModeOf(PropertyInfo property)
        {
            var attribute = (SerializerPersistenceAttribute)Attribute.GetCustomAttribute(property, typeof(SerializerPersistenceAttribute));
            return attribute == null ? SerializerPersistenceMode.Visible : attribute.Mode;
        }

        private static bool IsPersisted(PropertyInfo property)
        {
            SerializerPersistenceMode mode = ModeOf(property);
            return property.CanRead && property.GetIndexParameters().Length == 0 && mode != SerializerPersistenceMode.Hidden
                   && (property.CanWrite || mode == SerializerPersistenceMode.Content);
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                   || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[]);
        }

        private static Type ElementTypeOf(Type listType)
        {
            if (listType.IsArray)
            {
                return listType.GetElementType();
            }
            return listType.IsGenericType ? listType.GetGenericArguments()[0] : typeof(object);
        }

        private static void Write(XElement element, object value, Type declaredType)
        {
            Type type = value.GetType();
            if (type != declaredType && Nullable.GetUnderlyingType(declaredType) != type)
            {
                element.SetAttributeValue(TypeAttribute, GetTypeProviderTypeName(type));
            }
            if (IsSimple(type))
            {
                element.Value = ToText(value);
            }
            else if (value is IList)
            {
                foreach (object item in (IList)value)
                {
                    XElement itemElement = new XElement(ItemElement);
                    if (item != null)
                    {
                        Write(itemElement, item, ElementTypeOf(declaredType));
                    }
                    element.Add(itemElement);
                }
            }
            else
            {
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    object propertyValue = IsPersisted(property) ? property.GetValue(value, null) : null;
                    if (propertyValue != null)
                    {
                        XElement child = new XElement(property.Name);
                        Write(child, propertyValue, property.PropertyType);
                        element.Add(child);
                    }
                }
            }
        }

        private static object Read(XElement element, Type type, object existing)
        {
            XAttribute typeName = element.Attribute(TypeAttribute);
            if (typeName != null)
            {
                type = Type.GetType(typeName.Value, true);
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (IsSimple(type))
            {
                return FromText(element.Value, type);
            }
            if (type.IsArray)
            {
                IList items = ReadItems(element, type.GetElementType(), new ArrayList());
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            object result = existing ?? Activator.CreateInstance(type, true);
            if (result is IList)
            {
                return ReadItems(element, ElementTypeOf(type), (IList)result);
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                XElement child = element.Element(property.Name);
                if (child == null || !IsPersisted(property))
                {
                    continue;
                }
                Type propertyType = property.PropertyType;
                var provider = (SerializerTypeProviderAttribute)Attribute.GetCustomAttribute(property, typeof(SerializerTypeProviderAttribute));
                if (provider != null)
                {
                    // The type name is read from the document, as its property may come later.
                    XElement typeElement = element.Element(provider.PropertyName);
                    if (typeElement != null && typeElement.Value.Length > 0)
                    {
                        propertyType = Type.GetType(typeElement.Value, true);
                    }
                }
                if (property.CanWrite)
                {
                    property.SetValue(result, Read(child, propertyType, null), null);
                }
                else
                {
                    Read(child, propertyType, property.GetValue(result, null));
                }
            }
            return result;
        }

        private static IList ReadItems(XElement element, Type itemType, IList list)
        {
            foreach (XElement item in element.Elements(ItemElement))
            {
                list.Add(item.HasElements || item.HasAttributes || item.Value.Length > 0 || itemType == typeof(string)
                    ? Read(item, itemType, null) : null);
            }
            return list;
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (value is TimeSpan)
            {
                return XmlConvert.ToString((TimeSpan)value);
            }
            if (value is byte[])
            {
                return Convert.ToBase64String((byte[])value);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (type == typeof(TimeSpan))
            {
                return XmlConvert.ToTimeSpan(text);
            }
            if (type == typeof(byte[]))
            {
                return Convert.FromBase64String(text);
            }
            if (type == typeof(Guid))
            {
                return new Guid(text);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
