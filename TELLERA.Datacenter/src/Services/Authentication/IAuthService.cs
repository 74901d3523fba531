/*
 * Fetches authentication requests for an organization and sends back replies, each call identified
 * by a registration key.
 */
namespace TELLERA.Datacenter.Services.Authentication
{
	public interface IAuthService : ITelleraWebService
	{
		#region Methods
		TELLERA.Datacenter.Legacy.AuthService.AuthenticationRequest[] GetAuthenticationRequests(string registrationKey, string orgName, int updateStatus);
		void SendAuthenticationReplies(string registrationKey, TELLERA.Datacenter.Legacy.AuthService.AuthenticationReply[] replies);
		#endregion
	}
}
