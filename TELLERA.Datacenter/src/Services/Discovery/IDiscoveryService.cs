/*
 * Looks up service endpoints: four methods return a ServiceEntry and one returns an
 * IAuthenticationTypeService. Unlike the sibling service interfaces, it does not extend
 * ITelleraWebService, so it has no Disconnect, Dispose or WebServiceFullURL.
 */
using TELLERA.Datacenter.Services.Authentication;

namespace TELLERA.Datacenter.Services.Discovery
{
	public interface IDiscoveryService
	{
		#region GetAuthenticationTypeServiceEntry
		ServiceEntry GetAuthenticationTypeServiceEntry();
		#endregion

		#region GetFolderSyncRestServiceEntry
		ServiceEntry GetFolderSyncRestServiceEntry();
		#endregion

		#region GetAuthenticationService
		IAuthenticationTypeService GetAuthenticationService();
		#endregion

		#region GetInstantMessageRestServiceEntry
		ServiceEntry GetInstantMessageRestServiceEntry();
		#endregion

		#region Entry services
		ServiceEntry GetTELLERAMainServiceEntry();
		#endregion
	}

}
