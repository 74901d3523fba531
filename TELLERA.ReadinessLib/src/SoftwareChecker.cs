/*
 * Probes installed software: .NET Framework and PowerShell versions from registry values under
 * HKLM, the Windows Installer version from the file version of msi.dll, server editions through a
 * shlwapi call, and whether a PowerShell module can be imported. The registry checks return false
 * with an error message when a key or value is missing, while the MSI check lets parsing errors
 * escape as exceptions.
 */
using System;
using System.ServiceProcess;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Win32;
using TELLERA.Powershell;
using System.Runtime.InteropServices;

namespace TELLERA.ReadinessLib
{
    public static class SoftwareChecker
    {
	    public static bool IsMicrosoftNetFrameworkInstalled(NETFrameworkVersion version, out string errorMessage)
		{
			RegistryKey registryKey = null;

			bool isInstalled = false;
			errorMessage = string.Empty;

			try
			{
				string regpath = string.Empty;

				// An unknown version returns early with a message, and the chosen path then
				// decides which registry test applies.
				switch (version)
				{
					case NETFrameworkVersion.DOTNET20:
						regpath = REG_PATH_NET_20_FRAMEWORK;
						break;
					case NETFrameworkVersion.DOTNET35:
						regpath = REG_PATH_NET_35_FRAMEWORK;
						break;
					case NETFrameworkVersion.DOTNET45:
						regpath = REG_PATH_NET_45_FRAMEWORK;
						break;
					default:
						{
							errorMessage = "Unknown .NET Framework version. Version: " + version;
							return false;
						}
				}

				using (registryKey = Registry.LocalMachine.OpenSubKey(regpath))
				{
					switch (version)
					{
						// For 2.0, the key being present is taken as enough; a null key, meaning
						// the key is absent, reports false.
						case NETFrameworkVersion.DOTNET20:
							{
								isInstalled = registryKey != null;
								break;
							}
						case NETFrameworkVersion.DOTNET35:
							{
								// The unboxing cast needs SP to be a DWORD; a missing key or value
								// throws and is reported through the catch as false with a
								// message.
								int sp = (int)registryKey.GetValue("SP");
								if (sp >= 1)
								{
									isInstalled = true;
								}
								break;
							}
						case NETFrameworkVersion.DOTNET45:
							{
								string verstring = (string)registryKey.GetValue("Version");
								string[] verparts = verstring.Split(".".ToCharArray());

								// A 4.x version needs at least three parts: "4.5.51209" passes,
								// "4.0.30319" fails on the minor part, and "5.0" passes through
								// the second clause.
								if ((verparts.Length > 2 && Int32.Parse(verparts[0]) == 4 && Int32.Parse(verparts[1]) >= 5) ||
									(verparts.Length > 1 && Int32.Parse(verparts[0]) > 4))
								{
									isInstalled = true;
								}
								break;
							}
					}
				}
			}
			catch (Exception e)
			{
				errorMessage = "Unable to check .NET framework version in the registry: " + version + ". Error message: " + e.Message;
			}

			return isInstalled;
		}

	    /*
		 * http://msdn.microsoft.com/en-us/library/cc704588.aspx
		 * */
	    public static bool IsWindowsServer()
	    {
		    // IsOS is bound by ordinal rather than by name, as its DllImport shows.
		    return IsOS(OS_ANYSERVER);
	    }

		/*
		 * http://technet.microsoft.com/en-us/library/bb490351.aspx#BKMK_DetermineInstalledWindowsInstallerVersion
		 * */
		public static bool GetMSIInstallerVersion(out int majorVersion, out int minorVersion)
		{
		    string winPath = Environment.GetEnvironmentVariable("SYSTEMROOT");
		    string wiPath = winPath + @"\system32\msi.dll";

		    StringBuilder lpVerBuf = new StringBuilder(256);

		    uint lenBuf = 256;
		    uint lpLang = 0;

		    MsiGetFileVersion(wiPath, lpVerBuf, ref lenBuf, null, ref lpLang);

		    // Up to 256 characters of version text are requested and split on dots, so
		    // "5.0.7601.17514" gives major 5 and minor 0. Text with fewer than two parts throws
		    // rather than returning false, since the method only ever returns true.
		    string[] version = lpVerBuf.ToString().Split('.');

		    majorVersion = Convert.ToInt32(version[0]);
		    minorVersion = Convert.ToInt32(version[1]);


		    return true;
		}

	    public static bool IsLyncPowerShellModuleInstalled()
	    {
		    // True only when the runspace pool opens and the Import-Module call finishes without
		    // throwing; any exception gives false.
		    bool isInstalled = false;

		    try
		    {
				using (PowerShell powerShell = PowerShell.Create())
				{
					CmdletExecutor cmdletExecutor = new CmdletExecutor();

					// execute with Lync 2010, 2013
					using (RunspacePool rsp = LocalRunspaceCreator.CreateRunspacePoolForLync())
					{
						rsp.Open();

						cmdletExecutor.ExecuteCmdlet(rsp, "Import-Module", null, new[] { "Lync" }, true);

						isInstalled = true;
					}
				}
		    }
		    catch (Exception)
		    {
			    isInstalled = false;
		    }

			return isInstalled;
	    }

	    public static bool IsPowershellVersion30Installed(out string errorMessage)
		{
			// Both versions read the same registry key, and only the prefix expected in
			// PowerShellVersion differs.
			return IsPowershellVersionInstalled(REG_PATH_POWERSHELL_30_OR_40, PowershellVersion.POWERSHELL30, out errorMessage);
		}

	    public static bool IsPowershellVersion40Installed(out string errorMessage)
		{
			return IsPowershellVersionInstalled(REG_PATH_POWERSHELL_30_OR_40, PowershellVersion.POWERSHELL40, out errorMessage);
		}

	    public static bool IsPowershellVersionInstalled(string regPathToPowershellEngine, PowershellVersion powershellVersion, out string errorMessage)
		{
			RegistryKey registryKey = null;
			bool isInstalled = false;
			errorMessage = string.Empty;

			try
			{
				using (registryKey = Registry.LocalMachine.OpenSubKey(regPathToPowershellEngine))
				{
					// A missing key or value throws here and ends as false, with the message set
					// in the catch.
					string versionString = (string)registryKey.GetValue("PowerShellVersion");

					// The match is on a prefix after trimming and lower-casing: "4.0" satisfies
					// POWERSHELL40 but not POWERSHELL30, and any other enum value leaves false
					// with an empty message.
					switch (powershellVersion)
					{
						case PowershellVersion.POWERSHELL30:
							{
								if (versionString.Trim().ToLower().StartsWith("3.0"))
								{
									isInstalled = true;
								}
								break;
							}
						case PowershellVersion.POWERSHELL40:
							{
								if (versionString.Trim().ToLower().StartsWith("4.0"))
								{
									isInstalled = true;
								}
								break;
							}
					}

				}
			}
			catch(Exception ex)
			{
				errorMessage = "Unable to check Powershell version in the registry: " + powershellVersion + ". Error message: " + ex.Message;
			}

			return isInstalled;
		}

		[DllImport("shlwapi.dll", EntryPoint = "#437", SetLastError=true)]
		private static extern bool IsOS(int os);

		[DllImport("msi.dll")]
		private static extern uint MsiGetFileVersion(string path, System.Text.StringBuilder version, ref uint versionSize, System.Text.StringBuilder language, ref uint languageSize);

		/// <summary>
		/// Opened under HKLM by IsMicrosoftNetFrameworkInstalled; the 3.5 key supplies SP and the
		/// 4.5 key supplies Version.
		/// </summary>
		private const string REG_PATH_NET_20_FRAMEWORK = "Software\\Microsoft\\NET Framework Setup\\NDP\\v2.0.50727";
		private const string REG_PATH_NET_35_FRAMEWORK = "Software\\Microsoft\\NET Framework Setup\\NDP\\v3.5";
		private const string REG_PATH_NET_45_FRAMEWORK = "Software\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full";
		private const int OS_ANYSERVER = 29;

		private const string REG_PATH_POWERSHELL_30_OR_40 = "SOFTWARE\\Microsoft\\Powershell\\3\\PowerShellEngine";

    }

}
