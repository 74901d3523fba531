/*
 * Reads the file version of the assembly containing this class on first access and caches it as a
 * string for every later call.
 */
using System;
using System.Reflection;
using System.Diagnostics;

namespace TELLERA.Components
{
    public class VersionStamp
    {		
        private static string m_cachedVersion;

        public static string thisVersion
        {
            get 
            {
                if (String.IsNullOrEmpty(m_cachedVersion))
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();          
                    // The value comes from the file version resource at the assembly's Location,
                    // not from the assembly's version attribute.
                    FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                    m_cachedVersion = fileVersionInfo.FileVersion.ToString();
                }
                return m_cachedVersion;
            }
        }
    }
}
