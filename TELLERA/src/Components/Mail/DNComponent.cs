using System;

namespace TELLERA.Components.Mail
{
    /// <summary>
    /// Represents a single component of a distinguished name (DN)
    /// </summary>
    public class DNComponent : IComparable<DNComponent>, IEquatable<DNComponent>
    {
        private string m_name;
        private string m_value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">name of this relative distinguished name component</param>
        /// <param name="value">value of its relative distinguished name component</param>
        public DNComponent(string name, string value)
        {
            m_name = name;
            m_value = value;
        }

        public string Name
        {
            get { return m_name; }
        }

        public string Value
        {
            get { return m_value; }
        }

        #region Object interface overrides

        /// <summary>
        /// Checks equality with another object
        /// </summary>
        /// <param name="obj">object to check against</param>
        /// <returns>true if equal, false otherwise</returns>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is DNComponent))
            {
                return false;
            }

            return Equals((DNComponent)obj);
        }

        /// <summary>
        /// Computes the hash code of this DN component
        /// </summary>
        /// <returns>a hash code for this object (which uses attribute and value hash itself)</returns>
        public override int GetHashCode()
        {
            // Both name and value must be non-null or this throws. Because multiplication is
            // commutative, swapping name and value gives the same hash.
            return m_name.GetHashCode() * m_value.GetHashCode();
        }

        /// <summary>
        /// Formats me as &lt;name&gt;=[&lt;value&gt;]
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return m_name + "=[" + m_value + "]";
        }


        #endregion

        #region interfaces

        #region IEquatable<DNComponent> members

        /// <summary>
        /// Compares with ordinal string equality and throws when other is null, whereas CompareTo
        /// uses current-culture ordering.
        /// </summary>
        public bool Equals(DNComponent other)
        {
            return (m_name == other.Name && m_value == other.Value);
        }

        #endregion

        #region IComparable<DNComponent> members 

        public int CompareTo(DNComponent other)
        {
            // Orders by name first and uses the value only to break ties, e.g. "CN=[b]" sorts
            // before "OU=[a]".
            int sr = String.Compare(m_name, other.Name, StringComparison.CurrentCulture);
            if (sr == 0)
            {
                sr = String.Compare( m_value , other.Value , StringComparison.CurrentCulture );
            }
            return sr;
        }

        #endregion

        #endregion
    }
}
