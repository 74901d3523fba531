/*
 * Bundles the task manager with the synchronization, registration and logging components, which
 * each Task reads through its TaskContext property. It can only be constructed inside this
 * assembly. The same TaskManager is stored both as the task manager and as the task status
 * manager, so TaskManager must implement ITaskStatusManager; all values are fixed after
 * construction.
 */
using TELLERA.Components.Synchronization;
using TELLERA.Components.Registration;
using TELLERA.Components.Logging;

namespace TELLERA.SyncManager.Core
{
    /// <summary>
    /// Bundle of stuff we need to provide to tasks.
    /// </summary>
    public class TaskContext
    {

        private TaskManager m_taskManager;
        private ITaskStatusManager m_taskStatusManager;


        internal TaskContext(TaskManager tm, SynchronizationComponent sc, RegistrationComponent rc, LoggingComponent lc)
        {
            m_taskManager = tm;
            m_taskStatusManager = tm;
            SynchronizationComponent = sc;
            RegistrationComponent = rc;
            LoggingComponent = lc;
        }

        public TaskManager TaskManager { get { return m_taskManager; } }

        public ITaskStatusManager TaskStatusManager { get { return m_taskStatusManager; } }

        public SynchronizationComponent SynchronizationComponent { get; private set; }

        public RegistrationComponent RegistrationComponent { get; private set; }

        public LoggingComponent LoggingComponent { get; private set; }

    }
}
