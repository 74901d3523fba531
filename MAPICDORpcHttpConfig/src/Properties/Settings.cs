using System.Configuration;

namespace MAPICDORpcHttpConfig.Properties
{
	/// <summary>
	/// The application settings the command line reads: whether Autodiscover accepts a self-signed
	/// certificate and how many redirections it follows.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		[ApplicationScopedSetting]
		[DefaultSettingValue("True")]
		public bool AllowSelfSignedCerts
		{
			get { return (bool)this["AllowSelfSignedCerts"]; }
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("10")]
		public uint MaxHops
		{
			get { return (uint)this["MaxHops"]; }
		}
	}
}
