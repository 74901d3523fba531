/*
 * Binds AuthServer's credential check to the DLLSSPAuthenticateUserW export of the native
 * LogonCredentials library.
 */
using System.Runtime.InteropServices;

namespace TELLERA.AuthController.AuthCore
{
	/// <summary>Interface to the Logon Credentials DLL</summary>
	internal class LogonCreds
	{
		[DllImport("LogonCredentials", CharSet=CharSet.Auto, EntryPoint="DLLSSPAuthenticateUserW")]
		public static extern long DLLSSPAuthenticateUserW(string szUser, string szPassword, string szDomain);
	}
}
