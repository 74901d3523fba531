/*
 * Contract for looking up a user's authentication type through a REST client; it also exposes the
 * discovery service an implementation may use.
 */
using TELLERA.Datacenter.Services.Discovery;
using RestSharp;

namespace TELLERA.Datacenter.Services.Authentication
{
    public interface IAuthenticationTypeService
    {
        IDiscoveryService DiscoveryService { get; }

        #region GetAuthenticationType
        AuthTypeResult GetAuthenticationType(IRestClient client, string userEmailAddress);
        #endregion
    }
}
