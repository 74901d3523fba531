/*
 * Translates a sync-layer importance into its MAPI counterpart and reads MAPI properties from a
 * property container, falling back to a default value instead of throwing. Every property reader
 * funnels into the overload that takes a numeric tag and a default; the other overloads only cast
 * the enum tag or supply default(TValue). The address reader uses that overload twice to pair a
 * display name with an email address.
 */
using System;
using TELLERA.Components.Synchronization;
using MapiWrapper;

namespace TELLERA.Components.Synchronization.Mailbox.Exchange {
    /// <summary>
    /// Refine this if you need any other functionality ofr MAPI.
    /// </summary>
    internal static class MapiUtility {
        /// <summary>
        /// Only Low and High are matched; every other value, including Normal and any undefined
        /// enum value, maps to normal importance.
        /// </summary>
        internal static MapiImportance GetMapiImportance(Importance value) {
            switch(value) {
                case Importance.Low:
                    return MapiImportance.IMPORTANCE_LOW;
                case Importance.High:
                    return MapiImportance.IMPORTANCE_HIGH;
                default:
                    return MapiImportance.IMPORTANCE_NORMAL;
            }
        }

        internal static TValue GetPropertyValue<TValue>(IPropertyContainer propContainer, MapiPropTags propTag) {
            return GetPropertyValue<TValue>(propContainer, (uint) propTag);
        }

        internal static TValue GetPropertyValue<TValue>(IPropertyContainer propContainer, MapiPropTags propTag, TValue defaultValue) {
            return GetPropertyValue<TValue>(propContainer, (uint) propTag, defaultValue);
        }

        internal static TValue GetPropertyValue<TValue>(IPropertyContainer propContainer, uint propTag) {
            return GetPropertyValue<TValue>(propContainer, propTag, default(TValue));
        }

        /// <summary>
        /// Returns defaultValue when the container throws or when the stored value is null or not
        /// of type TValue. For example, asking for a string when the property holds an int yields
        /// defaultValue rather than a conversion. Only a null container raises an exception.
        /// </summary>
        internal static TValue GetPropertyValue<TValue>(IPropertyContainer propContainer, uint propTag, TValue defaultValue) {
            if(propContainer == null)
                throw new ArgumentNullException("propContainer");

            TValue result = defaultValue;
            try {
                object prop = propContainer.GetProperty(propTag);
                if(prop is TValue)
                    result = (TValue) prop;
            }
            catch(Exception) {
                result = defaultValue;
            }
            return result;
        }

        internal static Address GetAddressPropertyValue(IMapiMessage message, MapiPropTags namePropTag, MapiPropTags addressPropTag) {
            return GetAddressPropertyValue(message, (uint)namePropTag, (uint)addressPropTag);
        }

        internal static Address GetAddressPropertyValue(IMapiMessage message, uint namePropTag, uint addressPropTag) {
            if(message == null)
                throw new ArgumentNullException("message");

            // Setting default values to string.Empty instead of null
            string name = GetPropertyValue<string>(message, namePropTag, string.Empty);
            // Each part falls back on its own, so a message that has only an address still yields
            // an Address, with an empty name.
            string emailAddress = GetPropertyValue<string>(message, addressPropTag, string.Empty);

            return new Address(name, emailAddress);
        }
    }
}
