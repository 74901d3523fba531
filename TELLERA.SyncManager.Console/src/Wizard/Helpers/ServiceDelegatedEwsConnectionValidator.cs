/*
 * Implements the EWS connection check by passing the email address and configuration straight to
 * the autodiscovery manager, so the result and the discovered URL come back from it unchanged.
 */
using TELLERA.EWS.Synchronization;
using TELLERA.SyncManager.Core;
using System;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public class ServiceDelegatedEwsConnectionValidator : IEwsConnectionValidator
    {
        private readonly IEwsAutodiscoveryManager _ewsAutodiscoveryManager;

        public ServiceDelegatedEwsConnectionValidator(IEwsAutodiscoveryManager ewsAutodiscoveryManager)
        {
            _ewsAutodiscoveryManager = ewsAutodiscoveryManager;
        }

        public bool Validate(string email, EWSProviderConfig ewsProviderConfig, out Uri discoveredUrl)
        {
            return _ewsAutodiscoveryManager.Validate(email, ewsProviderConfig, out discoveredUrl);
        }
    }
}
