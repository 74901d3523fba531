/*
 * Carries the task manager, the task status manager, and the synchronization and registration
 * components handed to each TaskExecutor. Task builds one for every in-process run from its own
 * TaskContext, leaving out the logging component. Unlike TaskContext, it takes both managers as
 * interfaces and as separate arguments, and its values are fixed after construction.
 */
using TELLERA.Components.Synchronization;
using TELLERA.Components.Registration;

namespace TELLERA.SyncManager.Core
{
    /// <summary>
    /// Bundle of stuff we need to provide to tasks.
    /// </summary>
    public class TaskExecutorContext
    {
        private ITaskManager m_taskManager;
        private ITaskStatusManager m_taskStatusManager;

        public TaskExecutorContext(ITaskManager tm, ITaskStatusManager tsm, SynchronizationComponent sc, RegistrationComponent rc)
        {
            m_taskManager = tm;
            m_taskStatusManager = tsm;
            SynchronizationComponent = sc;
            RegistrationComponent = rc;
        }

        public ITaskManager TaskManager { get { return m_taskManager; } }

        public SynchronizationComponent SynchronizationComponent { get; private set; }

        public RegistrationComponent RegistrationComponent { get; private set; }

        public ITaskStatusManager TaskStatusManager { get { return m_taskStatusManager; } }
    }
}
