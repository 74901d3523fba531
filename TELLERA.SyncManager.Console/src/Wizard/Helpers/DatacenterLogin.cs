/*
 * Checks datacenter credentials for the setup wizard and reports the outcome as a
 * ProbeLoginTaskResponse. ProbeLogin runs the blocking RegistrationComponent.Login call on a
 * background task and maps its integer status to a RegistrationValidationResult. For a primary
 * node, it also asks the registration component which machine the organisation's sync manager is
 * registered to. The task writes the error text and any other server name into captured locals,
 * which are read only after the await completes.
 */
using TELLERA.Components.Registration;
using TELLERA.Components.Utils;
using TELLERA.Datacenter.Services.Registration;
using System;
using System.Threading.Tasks;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public class DatacenterLogin : IDatacenterLogin
    {
        private RegistrationComponent registrationComponent;
        private ConfigurationData configData;

        public DatacenterLogin(RegistrationComponent rc, ConfigurationData configData)
        {
            registrationComponent = rc;
            this.configData = configData;
        }

        /// <summary>
        /// No exception escapes from the login work: any exception inside the task becomes
        /// UnknownFailure with a generic message. Both strings stay empty unless a branch sets
        /// them.
        /// </summary>
        public async Task<ProbeLoginTaskResponse> ProbeLogin(string email, string password)
        {
            var error = string.Empty;
            var otherServerWhereSyncManagerIsRegistered = string.Empty;

            var r = await Task.Factory.StartNew(() => 
            {
                try
                {
                    int loginResult = registrationComponent.Login(email, password);

                    switch (loginResult)
                    {
                        case (int)LoginResponse.LoginStatus.InvalidLogin:
                            error = $"The {Brander.GetBrandFullProductName()} credentials are incorrect. Try again.";
                            return RegistrationValidationResult.BadCredentials;

                        case (int)LoginResponse.LoginStatus.Success:
                            // The other-server check runs only when isPrimary equals 1; otherwise
                            // a successful login is OK wherever the sync manager is registered.
                            if (configData.DistributedSyncData.isPrimary == 1 && IsSyncManagerRegisteredOnAnotherServer(ref otherServerWhereSyncManagerIsRegistered))
                            {
                                return RegistrationValidationResult.AnotherMachineIsRegistered;
                            }
                            return RegistrationValidationResult.OK;
                    }
                }
                catch (Exception)
                {
                    error = "An error was encountered while validating your credentials. Try again.";
                    return RegistrationValidationResult.UnknownFailure;
                }

                // Reached for any login status other than InvalidLogin or Success.
                error = "An error was encountered while validating your credentials. Try again.";
                return RegistrationValidationResult.UnknownFailure;
            });

            return new ProbeLoginTaskResponse(r, otherServerWhereSyncManagerIsRegistered, error);
        }

        /// <summary>
        /// Returns true and sets the ref argument only when a machine is found and its name differs
        /// from the local one; a null lookup counts as not registered elsewhere.
        /// </summary>
        private bool IsSyncManagerRegisteredOnAnotherServer(ref string otherServerWhereSyncManagerIsRegistered)
        {
            var registeredMachine = registrationComponent.FindSyncManagerMachine(registrationComponent.LocalRegistration.OrgName);
            if (registeredMachine != null && registrationComponent.LocalRegistration.MachineName != registeredMachine)
            {
                otherServerWhereSyncManagerIsRegistered = registeredMachine;
                return true;
            }
            return false;
        }
    }
}
