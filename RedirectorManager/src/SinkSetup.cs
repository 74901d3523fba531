using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;
using RedirectorManager;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Legacy.ValderaService;

namespace TELLERA.Components.Install
{
	/// <summary>
	/// Deploys the Redirector sink to an Exchange server over the network: its files through the
	/// server's administrative share, its MSI through WMI (Win32_Product), and its settings (the
	/// VALDERA controllers it sends to, the versions the Redirector Manager reads back) in the
	/// server's registry. Each step is reported to the progress; a server that fails is reported
	/// there and the next one goes on.
	/// </summary>
	public static class SinkSetup
	{
		public static readonly string SinkRegistryBase = $@"SOFTWARE\{Brander.GetBrandCompanyName()}\{Brander.GetBrandProductName()}\Redirector";
		public static readonly string LogRegistryBase = SinkRegistryBase + @"\Logging";

		private const string SinkFile = "TELLERACatSink.dll";
		private const string MsiFile = "RedirectorSink.msi";
		private const string ProductName = "Redirector Sink";
		private static readonly string[] ExchangeServices = { "SMTPSVC", "MSExchangeTransport" };

		/// <summary>The version of the sink in the Redirector Manager's folder, the one installed.</summary>
		private static string SinkFileVersion
		{
			get { return FileVersionInfo.GetVersionInfo(Path.Combine(Environment.CurrentDirectory, SinkFile)).FileVersion; }
		}

		/// <summary>Sinks before 6.4 were installed without an MSI.</summary>
		public static bool InstallingOlderSink()
		{
			return new Version(SinkFileVersion) < new Version(6, 4, 0, 0);
		}

		public static void InstallRedirector(ValderaConfig valderaConfig, string name, string internalName, string networkAddress,
			string installDir, bool restartServices, bool installSmtpVerb, string smtpVerbScopeKey, GenericProgress progress)
		{
			Run(progress, "Installing the Redirector Sink on " + name, delegate
			{
				CopyFiles(networkAddress, installDir, progress);
				if (!InstallingOlderSink())
				{
					RunMsi(networkAddress, Path.Combine(installDir, MsiFile), "INSTALLDIR=\"" + installDir + "\"", progress);
				}
				WriteSettings(valderaConfig, networkAddress, internalName, installDir, installSmtpVerb, smtpVerbScopeKey, progress);
				if (restartServices)
				{
					RestartServices(name, networkAddress, progress);
				}
			});
		}

		public static void UpgradeSink(ValderaConfig valderaConfig, string name, string internalName, string networkAddress,
			string installDir, bool installSmtpVerb, string smtpVerbScopeKey, GenericProgress progress)
		{
			Run(progress, "Upgrading the Redirector Sink on " + name, delegate
			{
				CopyFiles(networkAddress, installDir, progress);
				RunMsi(networkAddress, Path.Combine(installDir, MsiFile), "REINSTALL=ALL REINSTALLMODE=vomus", progress);
				WriteSettings(valderaConfig, networkAddress, internalName, installDir, installSmtpVerb, smtpVerbScopeKey, progress);
			});
		}

		/// <summary>Repairs a sink installed without an MSI: its files and settings are written again.</summary>
		public static void RepairSink(ValderaConfig valderaConfig, string name, string internalName, string networkAddress,
			string installDir, bool installSmtpVerb, string smtpVerbScopeKey, GenericProgress progress)
		{
			Run(progress, "Repairing the Redirector Sink on " + name, delegate
			{
				CopyFiles(networkAddress, installDir, progress);
				WriteSettings(valderaConfig, networkAddress, internalName, installDir, installSmtpVerb, smtpVerbScopeKey, progress);
			});
		}

		public static void MsiRepair(string name, string networkAddress, GenericProgress progress)
		{
			Run(progress, "Repairing the Redirector Sink on " + name, delegate
			{
				InvokeOnProduct(networkAddress, "Reinstall", new object[] { 1 }, progress);
			});
		}

		/// <summary>Removes a sink installed without an MSI: its files and its settings.</summary>
		public static void UninstallSink(string networkAddress, string name, string installDir, string installedVersion,
			bool installSmtpVerb, GenericProgress progress)
		{
			Run(progress, "Uninstalling the Redirector Sink " + installedVersion + " from " + name, delegate
			{
				string remoteDir = RemotePath(networkAddress, installDir);
				if (Directory.Exists(remoteDir))
				{
					progress.UpdateSubProgress("Removing " + remoteDir);
					Directory.Delete(remoteDir, true);
				}
				using (RegistryKey hklm = OpenRegistry(networkAddress))
				{
					hklm.DeleteSubKeyTree(SinkRegistryBase, false);
				}
			});
		}

		public static void MsiUninstall(string name, string networkAddress, GenericProgress progress, bool restartServices)
		{
			Run(progress, "Uninstalling the Redirector Sink from " + name, delegate
			{
				InvokeOnProduct(networkAddress, "Uninstall", null, progress);
				if (restartServices)
				{
					RestartServices(name, networkAddress, progress);
				}
			});
		}

		public static void SetSinkDebugging(string name, string networkAddress, GenericProgress progress)
		{
			Run(progress, "Turning Redirector Sink logging on for " + name, delegate { SetLogFile(networkAddress, true); });
		}

		public static void UnsetSinkDebugging(string name, string networkAddress, GenericProgress progress)
		{
			Run(progress, "Turning Redirector Sink logging off for " + name, delegate { SetLogFile(networkAddress, false); });
		}

		private static void Run(GenericProgress progress, string step, Action action)
		{
			progress.UpdateProgress(step);
			try
			{
				action();
				progress.UpdateSubProgress("Done");
			}
			catch (Exception e)
			{
				progress.UpdateSubProgress("Failed: " + e.Message);
			}
		}

		private static bool IsThisComputer(string networkAddress)
		{
			return networkAddress == "localhost" || networkAddress == "127.0.0.1"
				|| string.Equals(networkAddress, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The server's HKLM: this computer's own, or the remote registry of another.</summary>
		private static RegistryKey OpenRegistry(string networkAddress)
		{
			return IsThisComputer(networkAddress)
				? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default)
				: RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, networkAddress);
		}

		/// <summary>A folder of the server: on another server through its administrative share (\\server\C$\...).</summary>
		private static string RemotePath(string networkAddress, string localPath)
		{
			return IsThisComputer(networkAddress) ? localPath : $@"\\{networkAddress}\{localPath.Substring(0, 1)}$\{localPath.Substring(3)}";
		}

		private static void CopyFiles(string networkAddress, string installDir, GenericProgress progress)
		{
			string remoteDir = RemotePath(networkAddress, installDir);
			progress.UpdateSubProgress("Copying the sink to " + remoteDir);
			Directory.CreateDirectory(remoteDir);
			foreach (string file in new[] { SinkFile, MsiFile })
			{
				string source = Path.Combine(Environment.CurrentDirectory, file);
				if (File.Exists(source))
				{
					File.Copy(source, Path.Combine(remoteDir, file), true);
				}
			}
		}

		private static void WriteSettings(ValderaConfig valderaConfig, string networkAddress, string internalName, string installDir,
			bool installSmtpVerb, string smtpVerbScopeKey, GenericProgress progress)
		{
			progress.UpdateSubProgress("Writing the sink settings");
			using (RegistryKey hklm = OpenRegistry(networkAddress))
			using (RegistryKey sinkKey = hklm.CreateSubKey(SinkRegistryBase))
			{
				sinkKey.SetValue("installDir", installDir);
				sinkKey.SetValue("installedVersion", SinkFileVersion);
				sinkKey.SetValue("ESDMInstalled", 1);
				sinkKey.SetValue("serverName", internalName);
				sinkKey.SetValue("rewriteSuffix", valderaConfig.rewriteSuffix ?? "");
				sinkKey.SetValue("valderaNames", valderaConfig.names ?? new string[0]);
				sinkKey.SetValue("valderaAddresses", valderaConfig.addrs ?? new string[0]);
				sinkKey.SetValue("valderaPorts", Array.ConvertAll(valderaConfig.ports ?? new int[0], p => p.ToString()));
				if (installSmtpVerb)
				{
					sinkKey.SetValue("StatusVerbScope", smtpVerbScopeKey);
				}
				else
				{
					sinkKey.DeleteValue("StatusVerbScope", false);
				}
			}
		}

		private static void SetLogFile(string networkAddress, bool on)
		{
			using (RegistryKey hklm = OpenRegistry(networkAddress))
			using (RegistryKey sinkKey = hklm.OpenSubKey(SinkRegistryBase))
			using (RegistryKey logKey = hklm.CreateSubKey(LogRegistryBase))
			{
				string installDir = sinkKey == null ? null : (string)sinkKey.GetValue("installDir");
				logKey.SetValue("LogFile", on ? Path.Combine(installDir ?? @"C:\", "RedirectorSink.log") : "");
			}
		}

		private static ManagementScope Connect(string networkAddress)
		{
			ManagementScope scope = new ManagementScope($@"\\{networkAddress}\root\cimv2");
			scope.Connect();
			return scope;
		}

		private static void RunMsi(string networkAddress, string package, string options, GenericProgress progress)
		{
			progress.UpdateSubProgress("Running " + MsiFile);
			using (ManagementClass product = new ManagementClass(Connect(networkAddress), new ManagementPath("Win32_Product"), null))
			{
				object result = product.InvokeMethod("Install", new object[] { package, options, true });
				CheckResult(result);
			}
		}

		private static void InvokeOnProduct(string networkAddress, string method, object[] args, GenericProgress progress)
		{
			progress.UpdateSubProgress("Asking Windows Installer to " + method.ToLower() + " the " + ProductName);
			ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_Product WHERE Name = '" + ProductName + "'");
			using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(Connect(networkAddress), query))
			{
				foreach (ManagementObject product in searcher.Get())
				{
					CheckResult(product.InvokeMethod(method, args));
				}
			}
		}

		private static void CheckResult(object result)
		{
			if (Convert.ToUInt32(result) != 0)
			{
				throw new InvalidOperationException("Windows Installer returned " + result);
			}
		}

		private static void RestartServices(string name, string networkAddress, GenericProgress progress)
		{
			foreach (string serviceName in ExchangeServices)
			{
				progress.UpdateSubProgress("Restarting " + serviceName + " on " + name);
				using (ServiceController service = new ServiceController(serviceName, networkAddress))
				{
					if (service.Status == ServiceControllerStatus.Running)
					{
						service.Stop();
						service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));
					}
					service.Start();
				}
			}
		}
	}
}
