/*
 * Enumerates a task's result; NotExecuted comes first and is therefore the default value.
 */
namespace TELLERA.SyncManager.Console.Wizard
{
    public enum SyncTaskResult
    {
        NotExecuted,
        Success,
        Failure,
        Unknown
    }
}
