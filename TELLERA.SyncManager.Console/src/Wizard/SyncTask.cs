using TELLERA.SyncManager.Core;

namespace TELLERA.SyncManager.Console.Wizard
{
    /// <summary>
    /// One of the wizard's three default sync tasks: the task saved to the service, its name on
    /// the progress pane and the outcome of its first run.
    /// </summary>
    public class SyncTask
    {
        public TaskDesc Task;
        public string FiendlyName;
        public SyncTaskResult Result;
        public string ResultText;
        public string ResultTextFromBackend;
    }
}
