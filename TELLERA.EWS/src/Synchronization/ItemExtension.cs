/*
 * Adds Item helpers that read extended properties with a fallback default, and write them while
 * skipping null or empty values. Errors while setting are logged rather than thrown, except for a
 * null property definition.
 */
using System;
using TELLERA.EWS.Common;
using log4net;
using Microsoft.Exchange.WebServices.Data;

namespace TELLERA.EWS.Synchronization
{
    public static class ItemExtension
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(ItemExtension));

        public static object TryGetLoadedProperty(this Item item, ExtendedPropertyDefinition prop, object defaultVal=null)
        {
            object retval;
            item.TryGetProperty(prop, out retval);
            // Unlike the generic overload, the default is chosen when the value is null, not when
            // the lookup fails.
            return (retval == null) ? defaultVal : retval;
        }

        public static T TryGetLoadedProperty<T>(this Item item, ExtendedPropertyDefinition prop, T defaultValue = default(T))
        {
            T retval;
            if (item.TryGetProperty(prop, out retval))
                return retval;

            return defaultValue;
        }

        public static void SafelySetExtendedProperty(this Item item, ExtendedPropertyDefinition prop, object value)
        {
            // This check sits outside the try block, so a missing definition reaches the caller
            // instead of only being logged.
            if (prop == null)
                throw new NullReferenceException("prop argument can't be null");

            try
            {
                // Any value whose ToString gives an empty string is skipped with a warning, and
                // any property already set on the item is left unchanged.
                if (value == null || value.ToString() == "")
                {
                    Logger.Warn("Attempt to set null or empty value to property. Property: " + prop.ToDetailString());
                    return;
                }

                item.SetExtendedProperty(prop, value);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("Can't set property {0} to value '{1}'", prop.ToDetailString(), value), ex);
            }
        }
    }
}
