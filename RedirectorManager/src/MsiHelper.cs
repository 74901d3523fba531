using System;
using System.Management;
using Microsoft.Win32;

namespace TELLERA.Components.Install
{
	/// <summary>
	/// Checks what an Exchange server needs before the MSI sink can be installed on it.
	/// </summary>
	public class MsiHelper
	{
		private readonly string m_serverName;
		private readonly string m_networkAddress;

		public MsiHelper(string serverName, string networkAddress)
		{
			m_serverName = serverName;
			m_networkAddress = networkAddress;
		}

		/// <summary>True when the server's WMI has the Windows Installer provider (Win32_Product).</summary>
		public bool IsWmiProductCapable()
		{
			try
			{
				ManagementScope scope = new ManagementScope($@"\\{m_networkAddress}\root\cimv2");
				scope.Connect();
				using (ManagementClass product = new ManagementClass(scope, new ManagementPath("Win32_Product"), null))
				{
					product.Get();
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>True when the server has .NET 2.0 with at least the given service pack.</summary>
		public bool HasMicrosoftNet20(int servicePack)
		{
			using (RegistryKey hklm = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, m_networkAddress))
			using (RegistryKey ndp = hklm.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v2.0.50727"))
			{
				return ndp != null && Convert.ToInt32(ndp.GetValue("SP", -1)) >= servicePack;
			}
		}
	}
}
