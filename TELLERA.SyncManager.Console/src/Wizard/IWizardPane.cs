/*
 * Each wizard pane supplies a lock flag, a setup step and an asynchronous Next action that returns
 * a boolean.
 */
using System.Threading.Tasks;

namespace TELLERA.SyncManager.Console.Wizard
{
    public interface IWizardPane
    {
        bool Locked { get; set; }
        void InitialiseWizardPane();
        Task<bool> NextActionAsync();
    }
}
