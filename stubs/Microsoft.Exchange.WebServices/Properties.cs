// Part of the EWS Managed API stand-in (see MailStore.cs): property definitions, property sets and
// search filters, evaluated against the properties an item or folder keeps in the store.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExchangeStandIn;
using Newtonsoft.Json.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class PropertyDefinitionBase
    {
        /// <summary>The key the store keeps this property under.</summary>
        internal abstract string Key { get; }
        internal abstract Type ValueType { get; }

        /// <summary>Turns a kept JSON value into the value type of this property.</summary>
        internal object Read(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null) return null;
            Type t = ValueType;
            if (t == typeof(byte[])) return Convert.FromBase64String((string)token);
            if (t == typeof(DateTime)) return token.ToObject<DateTime>();
            if (t == typeof(byte[][])) return token.ToObject<string[]>().Select(Convert.FromBase64String).ToArray();
            if (t == typeof(EmailAddressCollection)) return new EmailAddressCollection(token.ToObject<EmailAddress[]>());
            return token.ToObject(t);
        }
    }

    /// <summary>A first-class property of the schema; those that are MAPI properties share their key.</summary>
    public class PropertyDefinition : PropertyDefinitionBase
    {
        private readonly string _key;
        private readonly Type _type;
        public string Name { get; private set; }
        internal PropertyDefinition(string name, string key, Type type) { Name = name; _key = key; _type = type; }
        internal override string Key { get { return _key; } }
        internal override Type ValueType { get { return _type; } }
        public override string ToString() { return Name; }
    }

    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        private static readonly Dictionary<DefaultExtendedPropertySet, Guid> SetGuids = new Dictionary<DefaultExtendedPropertySet, Guid>
        {
            { DefaultExtendedPropertySet.Meeting, new Guid("6ED8DA90-450B-101B-98DA-00AA003F1305") },
            { DefaultExtendedPropertySet.Appointment, new Guid("00062002-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.Common, new Guid("00062008-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.PublicStrings, new Guid("00020329-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.Address, new Guid("00062004-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.InternetHeaders, new Guid("00020386-0000-0000-C000-000000000046") },
            { DefaultExtendedPropertySet.CalendarAssistant, new Guid("11000E07-B51B-40D6-AF21-CAA85EDAB1D0") },
            { DefaultExtendedPropertySet.UnifiedMessaging, new Guid("4442858E-A9E3-4E80-B900-317A210CC15B") },
            { DefaultExtendedPropertySet.Task, new Guid("00062003-0000-0000-C000-000000000046") },
        };

        public int? Tag { get; private set; }
        public int? Id { get; private set; }
        public string Name { get; private set; }
        public Guid? PropertySetId { get; private set; }
        public DefaultExtendedPropertySet? PropertySet { get; private set; }
        public MapiPropertyType MapiType { get; private set; }

        public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType) { Tag = tag; MapiType = mapiType; }
        public ExtendedPropertyDefinition(DefaultExtendedPropertySet set, int id, MapiPropertyType mapiType) { PropertySet = set; Id = id; MapiType = mapiType; }
        public ExtendedPropertyDefinition(DefaultExtendedPropertySet set, string name, MapiPropertyType mapiType) { PropertySet = set; Name = name; MapiType = mapiType; }
        public ExtendedPropertyDefinition(Guid setId, int id, MapiPropertyType mapiType) { PropertySetId = setId; Id = id; MapiType = mapiType; }
        public ExtendedPropertyDefinition(Guid setId, string name, MapiPropertyType mapiType) { PropertySetId = setId; Name = name; MapiType = mapiType; }

        private Guid SetGuid { get { return PropertySetId ?? SetGuids[PropertySet.Value]; } }

        internal override string Key
        {
            get
            {
                if (Tag.HasValue) return Tags.Key(Tag.Value);
                return "{" + SetGuid.ToString().ToUpperInvariant() + "}:" + (Name ?? ("0x" + Id.Value.ToString("X4")));
            }
        }

        public Type Type { get { return ValueType; } }

        internal override Type ValueType
        {
            get
            {
                switch (MapiType)
                {
                    case MapiPropertyType.Binary: return typeof(byte[]);
                    case MapiPropertyType.BinaryArray: return typeof(byte[][]);
                    case MapiPropertyType.Boolean: return typeof(bool);
                    case MapiPropertyType.Integer: return typeof(int);
                    case MapiPropertyType.Long: return typeof(long);
                    case MapiPropertyType.Short: return typeof(short);
                    case MapiPropertyType.Double: return typeof(double);
                    case MapiPropertyType.SystemTime: return typeof(DateTime);
                    case MapiPropertyType.StringArray: return typeof(string[]);
                    case MapiPropertyType.IntegerArray: return typeof(int[]);
                    case MapiPropertyType.CLSID: return typeof(Guid);
                    default: return typeof(string);
                }
            }
        }

        public override bool Equals(object obj) { var o = obj as ExtendedPropertyDefinition; return o != null && o.Key == Key; }
        public override int GetHashCode() { return Key.GetHashCode(); }
    }

    public static class FolderSchema
    {
        public static readonly PropertyDefinition DisplayName = new PropertyDefinition("DisplayName", Tags.Key(Tags.DisplayName), typeof(string));
        public static readonly PropertyDefinition FolderClass = new PropertyDefinition("FolderClass", Tags.Key(Tags.ContainerClass), typeof(string));
        public static readonly PropertyDefinition Id = new PropertyDefinition("Id", Tags.Key(Tags.EntryId), typeof(string));
        public static readonly PropertyDefinition ParentFolderId = new PropertyDefinition("ParentFolderId", Tags.Key(Tags.ParentEntryId), typeof(string));
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Subject = new PropertyDefinition("Subject", Tags.Key(Tags.Subject), typeof(string));
        public static readonly PropertyDefinition ItemClass = new PropertyDefinition("ItemClass", Tags.Key(Tags.MessageClass), typeof(string));
        public static readonly PropertyDefinition DateTimeReceived = new PropertyDefinition("DateTimeReceived", Tags.Key(Tags.DeliveryTime), typeof(DateTime));
        public static readonly PropertyDefinition DateTimeSent = new PropertyDefinition("DateTimeSent", Tags.Key(Tags.ClientSubmitTime), typeof(DateTime));
        public static readonly PropertyDefinition DateTimeCreated = new PropertyDefinition("DateTimeCreated", Tags.Key(Tags.CreationTime), typeof(DateTime));
        public static readonly PropertyDefinition LastModifiedTime = new PropertyDefinition("LastModifiedTime", Tags.Key(Tags.LastModificationTime), typeof(DateTime));
        public static readonly PropertyDefinition Body = new PropertyDefinition("Body", Tags.Key(Tags.Body), typeof(string));
        public static readonly PropertyDefinition MimeContent = new PropertyDefinition("MimeContent", "Mime", typeof(string));
        public static readonly PropertyDefinition IsAssociated = new PropertyDefinition("IsAssociated", "IsAssociated", typeof(bool));
        public static readonly PropertyDefinition Attachments = new PropertyDefinition("Attachments", "Attachments", typeof(object));
    }

    public static class ContactGroupSchema
    {
        public static readonly PropertyDefinition DisplayName = new PropertyDefinition("DisplayName", Tags.Key(Tags.DisplayName), typeof(string));
    }

    public static partial class EmailMessageSchema
    {
        public static readonly PropertyDefinition ToRecipients = new PropertyDefinition("ToRecipients", "ToRecipients", typeof(EmailAddressCollection));
    }

    public class PropertySet : IEnumerable<PropertyDefinitionBase>
    {
        private readonly List<PropertyDefinitionBase> _properties = new List<PropertyDefinitionBase>();
        public BasePropertySet BasePropertySet { get; set; }
        public BodyType? RequestedBodyType { get; set; }

        public static PropertySet IdOnly { get { return new PropertySet(BasePropertySet.IdOnly); } }
        public static PropertySet FirstClassProperties { get { return new PropertySet(BasePropertySet.FirstClassProperties); } }

        public PropertySet() : this(BasePropertySet.FirstClassProperties) { }
        public PropertySet(params PropertyDefinitionBase[] properties) : this(BasePropertySet.IdOnly, properties) { }
        public PropertySet(IEnumerable<PropertyDefinitionBase> properties) : this(BasePropertySet.IdOnly, properties) { }
        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] properties) : this(basePropertySet, (IEnumerable<PropertyDefinitionBase>)properties) { }
        public PropertySet(BasePropertySet basePropertySet, IEnumerable<PropertyDefinitionBase> properties)
        {
            BasePropertySet = basePropertySet;
            _properties.AddRange(properties);
        }

        public void Add(PropertyDefinitionBase property) { _properties.Add(property); }
        public void AddRange(IEnumerable<PropertyDefinitionBase> properties) { _properties.AddRange(properties); }
        public int Count { get { return _properties.Count; } }
        public IEnumerator<PropertyDefinitionBase> GetEnumerator() { return _properties.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class SearchFilter
    {
        /// <summary>Evaluates the filter on a store object's properties, read by key.</summary>
        internal abstract bool Matches(Func<string, JToken> read);

        public abstract class PropertyBasedFilter : SearchFilter
        {
            public PropertyDefinitionBase PropertyDefinition { get; set; }
        }

        public abstract class RelationalFilter : PropertyBasedFilter
        {
            public object Value { get; set; }
            protected RelationalFilter(PropertyDefinitionBase property, object value) { PropertyDefinition = property; Value = value; }
            protected abstract bool Test(int comparison);

            internal override bool Matches(Func<string, JToken> read)
            {
                object kept = PropertyDefinition.Read(read(PropertyDefinition.Key));
                if (kept == null) return false;
                return Test(Compare(kept, Value));
            }

            private static int Compare(object kept, object value)
            {
                if (kept is byte[] && value is string) value = Convert.FromBase64String((string)value);
                if (kept is byte[]) return MailStore.Hex((byte[])kept) == MailStore.Hex(value as byte[]) ? 0 : 1;
                if (kept is DateTime) return ((DateTime)kept).ToUniversalTime().CompareTo(((DateTime)value).ToUniversalTime());
                if (kept is string) return string.Compare((string)kept, Convert.ToString(value), StringComparison.OrdinalIgnoreCase);
                if (kept is bool) return ((bool)kept).CompareTo(Convert.ToBoolean(value));
                return Convert.ToDecimal(kept).CompareTo(Convert.ToDecimal(value));
            }
        }

        public class IsEqualTo : RelationalFilter
        {
            public IsEqualTo(PropertyDefinitionBase property, object value) : base(property, value) { }
            protected override bool Test(int c) { return c == 0; }
        }

        public class IsNotEqualTo : RelationalFilter
        {
            public IsNotEqualTo(PropertyDefinitionBase property, object value) : base(property, value) { }
            protected override bool Test(int c) { return c != 0; }
            internal override bool Matches(Func<string, JToken> read)
            {
                return read(PropertyDefinition.Key) == null || base.Matches(read);
            }
        }

        public class IsGreaterThan : RelationalFilter
        {
            public IsGreaterThan(PropertyDefinitionBase property, object value) : base(property, value) { }
            protected override bool Test(int c) { return c > 0; }
        }

        public class IsGreaterThanOrEqualTo : RelationalFilter
        {
            public IsGreaterThanOrEqualTo(PropertyDefinitionBase property, object value) : base(property, value) { }
            protected override bool Test(int c) { return c >= 0; }
        }

        public class IsLessThan : RelationalFilter
        {
            public IsLessThan(PropertyDefinitionBase property, object value) : base(property, value) { }
            protected override bool Test(int c) { return c < 0; }
        }

        public class IsLessThanOrEqualTo : RelationalFilter
        {
            public IsLessThanOrEqualTo(PropertyDefinitionBase property, object value) : base(property, value) { }
            protected override bool Test(int c) { return c <= 0; }
        }

        public class Exists : PropertyBasedFilter
        {
            public Exists(PropertyDefinitionBase property) { PropertyDefinition = property; }
            internal override bool Matches(Func<string, JToken> read) { return read(PropertyDefinition.Key) != null; }
        }

        public class SearchFilterCollection : SearchFilter, IEnumerable<SearchFilter>
        {
            private readonly List<SearchFilter> _filters = new List<SearchFilter>();
            public LogicalOperator LogicalOperator { get; set; }
            public SearchFilterCollection() { }
            public SearchFilterCollection(LogicalOperator op, params SearchFilter[] filters) : this(op, (IEnumerable<SearchFilter>)filters) { }
            public SearchFilterCollection(LogicalOperator op, IEnumerable<SearchFilter> filters) { LogicalOperator = op; _filters.AddRange(filters); }
            public void Add(SearchFilter filter) { _filters.Add(filter); }
            public int Count { get { return _filters.Count; } }

            internal override bool Matches(Func<string, JToken> read)
            {
                return LogicalOperator == LogicalOperator.And ? _filters.All(f => f.Matches(read)) : _filters.Any(f => f.Matches(read));
            }

            public IEnumerator<SearchFilter> GetEnumerator() { return _filters.GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }
    }
}
