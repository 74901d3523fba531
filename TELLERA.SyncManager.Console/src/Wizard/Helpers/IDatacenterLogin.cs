/*
 * Abstracts an asynchronous login probe that takes an email and a password.
 */
using System.Threading.Tasks;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public interface IDatacenterLogin
    {
        Task<ProbeLoginTaskResponse> ProbeLogin(string email, string password);
    }
}
