/*
 * Abstracts a parameterless lookup that returns a user email as a string.
 */
namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public interface IUserEmailRetriever
    {
        string Retrieve();
    }
}
