using System;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Checks that a mailbox is reached through EWS with a provider configuration, giving the
    /// discovered EWS URL.
    /// </summary>
    public interface IEwsConnectionValidator
    {
        bool Validate(string email, EWSProviderConfig ewsProviderConfig, out Uri discoveredUrl);
    }
}
