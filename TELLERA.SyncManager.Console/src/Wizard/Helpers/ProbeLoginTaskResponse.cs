namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    /// <summary>
    /// The outcome of a sign-in probe, and the server the SyncManager is registered on when that
    /// is another one.
    /// </summary>
    public class ProbeLoginTaskResponse
    {
        public ProbeLoginTaskResponse(RegistrationValidationResult validationResult, string otherServerWhereSyncManagerIsRegistered, string error)
        {
            ValidationResult = validationResult;
            OtherServerWhereSyncManagerIsRegistered = otherServerWhereSyncManagerIsRegistered;
        }

        public RegistrationValidationResult ValidationResult { get; private set; }
        public string OtherServerWhereSyncManagerIsRegistered { get; private set; }
    }
}
