namespace TELLERA.Components.Synchronization.Directory
{
    /// <summary>
    /// Basic interface to manage the entries of the xml lookup tree for a Exchange directory.
    /// We have externalized this low level plumbing and code it in it's own interface.
    /// Once provided it can be safely associated to internal implementations.
    /// </summary>
    public interface ITopology
    {
        /// <summary>
        /// Gets or sets the displayName.
        /// </summary>
        /// <value>The displayName.</value>
        string displayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the internal.
        /// </summary>
        /// <value>The name of the internal.</value>
        string internalName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the distinguishedName.  Used for directory as well as EMC.
        /// </summary>
        /// <value>The distinguishedName.</value>
        string distinguishedName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the protoype friendly name for the entry.  Read only.
        /// </summary>
        /// <value>The lookup name.</value>
        string lookupName
        {
            // No setter here, so code holding only an ITopology cannot assign lookupName.
            get;
        }
    }
}
