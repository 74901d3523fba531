/*
 * Declares two native entry points: GetLastError from Kernel32, and DLLSSPLogonUserW from
 * LogonCredentials.dll, which takes a user name, password and domain and returns a bool.
 */
using System.Runtime.InteropServices;
using System.Data.SqlTypes;


namespace TELLERA.Components.Service
{
	internal class Win32API
	{
		#region DLLImports
        [DllImport("Kernel32.dll")]
		public static extern int GetLastError();

        [DllImport("LogonCredentials.dll", CharSet = CharSet.Auto)]
		public static extern bool DLLSSPLogonUserW( string lpszUsername, string lpszPassword, string lpszDomain );
		#endregion

		private Win32API() // private constructor to prevent instantiation of this utility class
		{}
	}
	
}
