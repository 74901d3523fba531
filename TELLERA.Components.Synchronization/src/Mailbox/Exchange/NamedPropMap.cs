/*
 * Resolves sets of named MAPI properties, declared as public static fields on a marker type, into
 * the property tags a particular store uses. The entries are collected by reflection and sent in
 * one MapNamedProps call. Each returned tag is combined with its entry's type and stored in a map
 * keyed by the entry's ID. The store's mapping signature is kept with the map, so a PropMapCache
 * instance can reuse it for containers reporting the same signature and rebuild it otherwise.
 */
using MapiWrapper;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange {
    #region NamedPropEntry class

    /// <summary>
    /// Names a custom property by its ID within a property set, together with the MAPI type that is
    /// OR-ed onto the store-assigned tag when a map is built.
    /// </summary>
    internal class NamedPropEntry {
        #region Private declarations

        private MapiPropTagTypes m_propertyType;
        private uint m_propertyId;

        #endregion

        public NamedPropEntry(MapiPropTagTypes propertyType, uint propertyId) {
            m_propertyType = propertyType;
            m_propertyId = propertyId;
        }

        public MapiPropTagTypes PropertyType {
            get { return m_propertyType; }
        }

        public uint PropertyId {
            get { return m_propertyId; }
        }
    }

    #endregion NamedPropEntry class

    internal class NamedPropMap {
        #region Fields

        private static readonly ILog logger = LogManager.GetLogger(typeof(NamedPropMap));

        /// <summary>
        /// Keyed by the entry's property ID; each value is a full tag including the type bits, or
        /// 10 for an entry the store did not map.
        /// </summary>
        private readonly IDictionary<uint, uint> _propertyMap;
        /// <summary>
        /// Null when the container has no readable string signature, in which case HasSameMapping
        /// never reports a match.
        /// </summary>
        private readonly string _mappingSignature;

        #endregion Fields

        #region Contructors

        private NamedPropMap(IDictionary<uint, uint> propertyMap, string mappingSignature) {
            _propertyMap = propertyMap;
            _mappingSignature = mappingSignature;
        }

        #endregion Constructors

        #region Static Methods

        /// <summary>
        /// Builds the entry list by reflection on every call instead of using the static entry
        /// cache, and asks the store to create IDs for names it lacks.
        /// </summary>
        internal static NamedPropMap Create(IPropertyContainer propertyContainer, Guid propertySet, Type entryType) {
            return Create(propertyContainer, propertySet, PropMapCache.GetEntryList(entryType).ToArray(), true);
        }

        internal static NamedPropMap Create(IPropertyContainer propertyContainer, Guid propertySet, Type entryType, bool createProps) {
            return Create(propertyContainer, propertySet, PropMapCache.GetEntryList(entryType).ToArray(), createProps);
        }

        /// <summary>
        /// The store's answer is read by position: element i of the returned array belongs to
        /// entries[i], so the ID array must keep the entries' order. Duplicate IDs in entries
        /// collapse into one map key, and the later entry's result wins.
        /// </summary>
        public static NamedPropMap Create(IPropertyContainer propertyContainer, Guid propertySet,
            NamedPropEntry[] entries, bool createPropertyIDs) {
            int entryCount = entries.Length;
            uint[] propertyIDs = new uint[entryCount];

            for (int i = 0; i < entryCount; i++) {
                propertyIDs[i] = entries[i].PropertyId;
            }

            Array mappedTags = propertyContainer.MapNamedProps(propertySet, propertyIDs, createPropertyIDs);

            IDictionary<uint, uint> propertyMap = new Dictionary<uint, uint>();

            for (int i = 0; i < entryCount; i++) {
                uint mappedTag = (uint)mappedTags.GetValue(i);
                // A returned 10 is treated as not found and is stored as is, without type bits, so
                // HasUnmappedEntries can detect it later.
                if (mappedTag == 10u) {
                    string msg = string.Format("Named property not found: Property set: {0}, Type: {1}, ID: {2}", propertySet, entries[i].PropertyType, entries[i].PropertyId);
                    logger.Debug(msg);
                    propertyMap[entries[i].PropertyId] = 10u;
                }
                else {
                    // For example, a mapped tag of 0x80010000 with a type of 0x001F gives
                    // 0x8001001F.
                    propertyMap[entries[i].PropertyId] = mappedTag | (uint)entries[i].PropertyType;
                }
            }

            // Read after mapping; a missing or non-string signature leaves the stored signature
            // null.
            string mappingSignature = MapiUtility.GetPropertyValue<string>(propertyContainer, MapiPropTags.PR_MAPPING_SIGNATURE);

            return new NamedPropMap(propertyMap, mappingSignature);
        }

        #endregion Static Methods

        #region Methods

        /// <summary>
        /// Throws KeyNotFoundException for an ID that was not among the entries, while an unmapped
        /// entry returns 10, so callers may want HasUnmappedEntries first.
        /// </summary>
        public uint GetMappedTag(uint propertyId) {
            return _propertyMap[propertyId];
        }

        public uint GetMappedTag(NamedPropEntry entry) {
            return GetMappedTag(entry.PropertyId);
        }

        public bool HasMappedTag(uint propertyId) {
            return _propertyMap.ContainsKey(propertyId);
        }

        public bool HasMappedTag(NamedPropEntry entry) {
            return HasMappedTag(entry.PropertyId);
        }

        /// <summary>
        /// Both signatures must be present and equal; a null on either side counts as a different
        /// mapping and makes PropMapCache.Create rebuild.
        /// </summary>
        public bool HasSameMapping(IPropertyContainer propertyContainer) {
            if (_mappingSignature == null)
                return false;

            string mappingSignature = MapiUtility.GetPropertyValue<string>(propertyContainer, MapiPropTags.PR_MAPPING_SIGNATURE);

            if (mappingSignature == null)
                return false;

            return _mappingSignature == mappingSignature;
        }

        public bool HasUnmappedEntries() {
            foreach (uint propertyId in _propertyMap.Values) {
                if (propertyId == 10u)
                    return true;
            }
            return false;
        }

        #endregion Methods
    }

    #region PreservableProperties

    /// <summary>
    /// Carries only a standard tag, the matching named entry and the restore flag.
    /// </summary>
    internal class PreservableProperty {
        private bool m_restore;
        private MapiPropTags m_mapiPropTag;
        private NamedPropEntry m_telleraPropTag;

        public PreservableProperty(MapiPropTags mapiPropTag, NamedPropEntry telleraPropTag, bool restore) {
            m_mapiPropTag = mapiPropTag;
            m_telleraPropTag = telleraPropTag;
            m_restore = restore;
        }

        public MapiPropTags MapiPropTag {
            get { return m_mapiPropTag; }
        }

        public NamedPropEntry TelleraPropTag {
            get { return m_telleraPropTag; }
        }

        public bool Restore {
            get { return m_restore; }
        }
    }

    #endregion PreservableProperties

    #region PropMapCache class

    public class PropMapCache {
        /// <summary>
        /// Shared by every PropMapCache instance: one entry array per marker type, filled on first
        /// use and never cleared.
        /// </summary>
        private static readonly IDictionary<Type, NamedPropEntry[]> s_entryTypeCache = new Dictionary<Type, NamedPropEntry[]>();

        /// <summary>
        /// Per instance: the most recent map built for each marker type, replaced whenever a
        /// container reports a different signature.
        /// </summary>
        private readonly IDictionary<Type, NamedPropMap> m_propMapCache = new Dictionary<Type, NamedPropMap>();

        #region Methods

        /// <summary>
        /// Reuses the cached map only when the container's signature matches the one captured when
        /// the map was built. Otherwise it remaps without creating IDs and overwrites the cache
        /// entry, so names the store lacks stay marked with 10.
        /// </summary>
        internal NamedPropMap Create(IPropertyContainer propertyContainer, Guid propertySet, Type entryType) {
            if (!s_entryTypeCache.ContainsKey(entryType)) {
                List<NamedPropEntry> entryList = GetEntryList(entryType);
                s_entryTypeCache[entryType] = entryList.ToArray();
            }

            if (m_propMapCache.ContainsKey(entryType)) {
                NamedPropMap cachedMap = m_propMapCache[entryType];
                if (cachedMap.HasSameMapping(propertyContainer)) {
                    return cachedMap;
                }
            }

            NamedPropEntry[] entries = s_entryTypeCache[entryType];
            NamedPropMap newMap = NamedPropMap.Create(propertyContainer, propertySet, entries, false);
            m_propMapCache[entryType] = newMap;
            return newMap;
        }

        /// <summary>
        /// Tries the cached, non-creating path first and rebuilds with ID creation only when
        /// entries are unmapped; that second map is returned but not put in the instance cache.
        /// Throws ProviderException if entries are still unmapped after creation.
        /// </summary>
        internal NamedPropMap CreateForcingPropIdMap(IPropertyContainer propertyContainer, Guid propertySet, Type entryType) {
            NamedPropMap namedPropertyMap = this.Create(propertyContainer, TELLERANamedProps.PropertySet, typeof(TELLERANamedProps.StubbingProperties));
            if (namedPropertyMap.HasUnmappedEntries()) {
                namedPropertyMap = NamedPropMap.Create(propertyContainer, TELLERANamedProps.PropertySet, typeof(TELLERANamedProps.StubbingProperties), true);
                if (namedPropertyMap.HasUnmappedEntries()) {
                    throw new ProviderException("Unable to map TELLERA custom properties for stubbed messages.");
                }
            }
            return namedPropertyMap;
        }

        #endregion Methods

        #region Static Methods

        /// <summary>
        /// Keeps public static fields whose declared type can hold a NamedPropEntry, in the order
        /// GetFields returns them, which becomes the order sent to MapNamedProps.
        /// </summary>
        internal static List<NamedPropEntry> GetEntryList(Type entryType) {
            List<NamedPropEntry> entryList = new List<NamedPropEntry>();

            BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.Public;
            FieldInfo[] fields = entryType.GetFields(bindingFlags);
            foreach (FieldInfo field in fields) {
                if (field.FieldType.IsAssignableFrom(typeof(NamedPropEntry))) {
                    NamedPropEntry entry = field.GetValue(null) as NamedPropEntry;
                    entryList.Add(entry);
                }
            }

            return entryList;
        }

        #endregion Static Methods
    }

    #endregion PropMapCache class
}
