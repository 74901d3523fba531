using RestSharp;

namespace TELLERA.Datacenter.Services.Authentication
{
	public interface IAuthenticationTypeService
	{
		#region GetAuthenticationType
		/// <summary>
		/// The caller supplies the RestSharp client, so base URL and settings come from the caller.
		/// </summary>
		AuthTypeResult GetAuthenticationType(IRestClient client, string userEmailAddress);
		#endregion
	}
}
