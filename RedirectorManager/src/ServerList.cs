/*
 * Models sites and their servers for display, and provides comparers for sorting them by name.
 * UISite holds UIServer objects in a list and marks itself as having servers once one is added
 * through AddServer. UIServer holds per-server state. Assigning its ServerVersion rewrites the
 * version text into short labels and decides the E2K flag, and setting its sink install directory
 * to null disables it. Both comparers cast their arguments and order them by Name using ordinal
 * comparison.
 */
using System;
using System.Collections;

namespace RedirectorManager
{
    /// <summary>
    ///   Base container object for a UI site or server
    /// </summary>
    public class UIBase
    {
        public UIBase()
        {
            IsEnabled = false;
        }

        public bool IsEnabled { get; set; }

        public string Name { get; set; }
    }

    public class UISite : UIBase
    {
        /// <summary>
        /// Untyped list with an initial capacity of 10 that grows as needed; Servers returns this
        /// same list, so servers added through Servers directly leave HasServers false.
        /// </summary>
        private readonly ArrayList m_serverList = new ArrayList(10);

        public UISite( string siteName )
        {
            HasServers = false;
            Name = siteName;
        }

        public IList Servers
        {
            get
            {
                return m_serverList;
            }
        }

        /// <summary>
        /// Turns true on the first AddServer call and is never set back to false.
        /// </summary>
        public bool HasServers { get; private set; }

        public void AddServer( UIServer uiServer )
        {
            m_serverList.Add( uiServer );
            HasServers = true;
        }
    }

    /// <summary>
    ///   Container object for a UI server
    /// </summary>
    public class UIServer : UIBase
    {
        public UIServer( string serverName, string serverVersion, string internalName )
        {
            Error = null;
            NetworkAddress = null;
            Action = null;
            IsEsdmInstalled = false;
            SinkDebugFile = null;
            IsE2KServer = false;
            IsChecked = false;
            Status = null;

            Name = serverName;
            // The ServerVersion setter runs here and overrides the IsE2KServer value assigned
            // above; a null serverVersion throws at the setter's IndexOf call.
            ServerVersion = serverVersion;
            InternalName = internalName;
        }

      /// <summary>
      /// Starts true, unlike the other flags, which start false.
      /// </summary>
      private bool m_isFrom = true;

      public bool IsFrom
      {
        get
        {
          return m_isFrom;
        }
        set
        {
          m_isFrom = value;
        }
      }
      
      public string Status { get; set; }

        public bool IsChecked { get; set; }

        public bool IsE2KServer { get; private set; }

        private string m_installedVersion;

        public string InstalledVersion
        {
            get
            {
                // A null value reads back as an empty string.
                return m_installedVersion ?? "";
            }
            set
            {
                m_installedVersion = value;
            }
        }

        private string m_internalName;

        public string InternalName
        {
            get
            {
                return m_internalName ?? "";
            }
            set
            {
                m_internalName = value;
            }
        }

        public string SinkDebugFile { get; set; }

        private string m_sinkInstallDirectory;

        public string SinkInstallDirectory
        {
            get
            {
                return m_sinkInstallDirectory;
            }
            set
            {
                m_sinkInstallDirectory = value;
                // Only null disables the server; assigning a non-null path does not re-enable it.
                if( m_sinkInstallDirectory == null )
                {
                    IsEnabled = false;
                }
            }
        }

        public bool IsEsdmInstalled { get; private set; }

        private string m_serverVersion;

        public string ServerVersion
        {
            get
            {
                return m_serverVersion;
            }
            set
            {
                // Matching is ordinal and case-sensitive. For example, "version 6.5 service pack
                // 2" contains "version 6", so IsE2KServer becomes true and the text becomes "E2K3
                // SP 2". "version 6.1" also sets the flag but keeps its number.
                m_serverVersion = value;

                //
                // Transform E2K and E12 etc version number into a friendlier name
                //

                if( m_serverVersion.IndexOf( "version 6", StringComparison.Ordinal ) != -1 )
                {
                    IsE2KServer = true;
                    m_serverVersion = m_serverVersion.Replace( "version 6.0", "E2K" );
                    m_serverVersion = m_serverVersion.Replace( "version 6.5", "E2K3" );
                }
                else if( m_serverVersion.IndexOf( "version", StringComparison.Ordinal ) != -1 )
                {
                    // Text with "version" but not "version 6" clears the flag. Text without
                    // "version" leaves the flag as it was.
                    IsE2KServer = false;
                    m_serverVersion = m_serverVersion.Replace( "version 5.5", "E55" );
                    m_serverVersion = m_serverVersion.Replace( "version 5.0", "E50" );
                    m_serverVersion = m_serverVersion.Replace( "version 4.0", "E40" );
                }
                // Runs for every value, whichever branch was taken.
                m_serverVersion = m_serverVersion.Replace( "service pack", "SP" );
            }
        }

        private string m_sinkVersion;

        public string SinkVersion
        {
            get
            {
                return m_sinkVersion ?? "";
            }
            set
            {
                m_sinkVersion = value;
            }
        }

        public string Action { get; set; }

        public string NetworkAddress { get; set; }

        public Exception Error { get; set; }

        public void SetEsdmInstalled( int esdmInstalled )
        {
            // Only exactly 1 counts as installed; 0 and all other values give false.
            IsEsdmInstalled = esdmInstalled == 1;
        }
    }

    /// <summary>
    /// Sort the Site By Name for UI
    /// </summary>
    public class UISiteComparer : IComparer
    {
        public int Compare( object x, object y )
        {
            UISite firstSite = (UISite)x;
            UISite secondSite = (UISite)y;
            // Ordinal comparison is case-sensitive, so "Zeta" sorts before "alpha", and a null
            // Name sorts first; arguments that are not UISite throw InvalidCastException.
            return String.Compare( firstSite.Name, secondSite.Name, StringComparison.Ordinal );
        }
    }

    /// <summary>
    /// Sort the Server By Name for UI
    /// </summary>
    public class UIServerComparer : IComparer
    {
        public int Compare( object x, object y )
        {
            UIServer firstServer = (UIServer)x;
            UIServer secondServer = (UIServer)y;
            // Applies the same ordinal, case-sensitive ordering to UIServer names.
            return String.Compare( firstServer.Name, secondServer.Name, StringComparison.Ordinal );
        }
    }
}
