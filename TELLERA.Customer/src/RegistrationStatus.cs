using TELLERA.Datacenter.Legacy.RegistrationService;

namespace TELLERA.Customer
{
    /// <summary>
    /// The status codes of the Datacenter's registration replies, by the component that registers.
    /// </summary>
    public enum RegistrationStatus
    {
        SUCCESS = RegistrationStatusCodes.Success,
        BAD_LOGIN = RegistrationStatusCodes.ServerRefusedLogin,
        VALDERA_ALREADY_REGISTERED_NAME = RegistrationStatusCodes.DuplicateName,
        VALDERA_ALREADY_REGISTERED_ADDRESS = RegistrationStatusCodes.DuplicateAddress,
        AUTH_ALREADY_REGISTERED_NAME = RegistrationStatusCodes.DuplicateName,
        AUTH_ALREADY_REGISTERED_ADDRESS = RegistrationStatusCodes.DuplicateAddress
    }
}
