/*
 * Unknown comes first, so it is the value zero and the default for this enum.
 */
namespace TELLERA.Datacenter.Services.Authentication
{
	public enum UserAuthenticationType
	{
		Unknown,
		Basic,
		SSO_SAML
	}
}
