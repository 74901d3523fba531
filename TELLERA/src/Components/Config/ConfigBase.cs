/*
 * Keeps the list of component names a configuration claims; AddComponent appends without checking
 * for duplicates.
 */
using System.Collections.Generic;

namespace TELLERA.Components.Config
{
    public abstract class ConfigBase
    {
        internal List<string> OwnedComponents
        {
            get { return m_ownedComponents; }
        }

        internal void AddComponent(string component)
        {
            m_ownedComponents.Add(component);
        }

        private List<string> m_ownedComponents = new List<string>();
    }
}
