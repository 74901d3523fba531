/*
 * Turns a derived args object into a cmdlet parameter map by reflection. Each public property
 * whose value is neither null nor an empty string becomes an entry keyed by the property's name,
 * so property names must match cmdlet parameter names. Example: Name="g1", Alias="", Notes=null
 * gives {"Name": "g1"}, while false or 0 values are kept.
 */
using System.Collections.Generic;

namespace TELLERA.Powershell.Exchange.Models
{
    using System.Reflection;

    public abstract class ExchangeBaseArgs : IPowershellArgs
    {
        /// <summary>
        /// Will create a dictionary with all members that are not null
        /// </summary>
        public IDictionary<string, object> GetParameters()
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            // GetType() returns the runtime type, so properties declared on the derived class are
            // included.
            var modelType = GetType();
            var props = new List<PropertyInfo>(modelType.GetProperties());
            foreach (var prop in props)
            {
                var propValue = prop.GetValue(this, null);
                if (propValue != null)
                {
                    if (propValue is string)
                    {
                        if ((string)propValue == "")
                        {
                            continue;
                        }
                    }
                    args.Add(prop.Name, propValue);
                }
            }
            return args;
        }
    }
}
