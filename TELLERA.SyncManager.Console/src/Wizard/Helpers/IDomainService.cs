/*
 * Abstracts loading domain data into view models: domain controllers asynchronously into one
 * model, and domains synchronously into another.
 */
using System.Threading.Tasks;
using TELLERA.SyncManager.Console.Wizard.ViewModels;

namespace TELLERA.SyncManager.Console.Wizard.Helpers
{
    public interface IDomainService
    {
        Task LoadDomainControllers(UserAccountsRetrievalViewModel model);

        void LoadDomains(PortsAndProtocolsViewModel model);
    }
}
