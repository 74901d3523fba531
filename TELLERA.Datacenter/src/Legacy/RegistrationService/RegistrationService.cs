using System.CodeDom.Compiler;
using System.ComponentModel;

namespace TELLERA.Datacenter.Legacy.RegistrationService
{
	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void authenticate2CompletedEventHandler(object sender, authenticate2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void authenticateCompletedEventHandler(object sender, authenticateCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void checkClientVersionCompletedEventHandler(object sender, checkClientVersionCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void checkLoginStatusCompletedEventHandler(object sender, checkLoginStatusCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void checkValderaRegistrationCompletedEventHandler(object sender, checkValderaRegistrationCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getActiveMailBoxZonesCompletedEventHandler(object sender, getActiveMailBoxZonesCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getBackendCompletedEventHandler(object sender, getBackendCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getBrandingInfo2CompletedEventHandler(object sender, getBrandingInfo2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getBrandingInfo3CompletedEventHandler(object sender, getBrandingInfo3CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getBrandingInfoCompletedEventHandler(object sender, getBrandingInfoCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getCurrentVersionCompletedEventHandler(object sender, getCurrentVersionCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getCustomerCapabilitiesByKey2CompletedEventHandler(object sender, getCustomerCapabilitiesByKey2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getCustomerCapabilitiesByKeyCompletedEventHandler(object sender, getCustomerCapabilitiesByKeyCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getCustomerCapabilitiesByLogin2CompletedEventHandler(object sender, getCustomerCapabilitiesByLogin2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getCustomerCapabilitiesByLoginCompletedEventHandler(object sender, getCustomerCapabilitiesByLoginCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getPrivateXmlKeyCompletedEventHandler(object sender, getPrivateXmlKeyCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getRegistrationCompletedEventHandler(object sender, getRegistrationCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getReplicationRSAKeysCompletedEventHandler(object sender, getReplicationRSAKeysCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getReplicationScopeKey2CompletedEventHandler(object sender, getReplicationScopeKey2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getReplicationScopeKeyByKeyCompletedEventHandler(object sender, getReplicationScopeKeyByKeyCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getReplicationScopeKeyCompletedEventHandler(object sender, getReplicationScopeKeyCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getReplicationTransferInfoCompletedEventHandler(object sender, getReplicationTransferInfoCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void getSyncManagerInstancesCompletedEventHandler(object sender, getSyncManagerInstancesCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void logDistributedSyncDataCompletedEventHandler(object sender, logDistributedSyncDataCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void login2CompletedEventHandler(object sender, login2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void login3CompletedEventHandler(object sender, login3CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void loginCompletedEventHandler(object sender, loginCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void loginUsingRegistrationCompletedEventHandler(object sender, loginUsingRegistrationCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void register2CompletedEventHandler(object sender, register2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerAuthController2CompletedEventHandler(object sender, registerAuthController2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerAuthController3CompletedEventHandler(object sender, registerAuthController3CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerAuthControllerCompletedEventHandler(object sender, registerAuthControllerCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerCompletedEventHandler(object sender, registerCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerOutlookUsersCompletedEventHandler(object sender, registerOutlookUsersCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerSyncManager3CompletedEventHandler(object sender, registerSyncManager3CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerSyncManagerCompletedEventHandler(object sender, registerSyncManagerCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerValdera2CompletedEventHandler(object sender, registerValdera2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerValdera3CompletedEventHandler(object sender, registerValdera3CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerValderaCompletedEventHandler(object sender, registerValderaCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerVaultBox2CompletedEventHandler(object sender, registerVaultBox2CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerVaultBox3CompletedEventHandler(object sender, registerVaultBox3CompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void registerVaultBoxCompletedEventHandler(object sender, registerVaultBoxCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void renameSyncManagerInstanceCompletedEventHandler(object sender, renameSyncManagerInstanceCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void reregisterVaultBoxCompletedEventHandler(object sender, reregisterVaultBoxCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void saveClientVersionCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void unregisterAuthControllerCompletedEventHandler(object sender, unregisterAuthControllerCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void unregisterClientCompletedEventHandler(object sender, unregisterClientCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void unregisterValderaCompletedEventHandler(object sender, unregisterValderaCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void unregisterVaultBoxCompletedEventHandler(object sender, unregisterVaultBoxCompletedEventArgs e);

	/// <remarks/>
	[GeneratedCodeAttribute("System.Web.Services", "4.0.30319.18408")]
	public delegate void updateRegistrationCompletedEventHandler(object sender, updateRegistrationCompletedEventArgs e);
}
