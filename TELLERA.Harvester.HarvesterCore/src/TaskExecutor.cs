 /*
  * An abstract base for task executors: it stores the task description, context and status given
  * to its constructor and exposes them to subclasses, which implement Run to return a completion
  * status. Disposal follows the standard dispose pattern, guarded by a one-shot flag.
  */
 using System;
 using log4net;
 using TaskStatus = TELLERA.Harvester.HarvesterCore.TaskStatus;
 using TELLERA.Datacenter;

namespace TELLERA.Harvester.HarvesterCore
{
    // abstract   class task executor
    public abstract class TaskExecutor : IDisposable
    {

        private TaskDesc m_desc;
        private TaskContext m_context;
        private ITaskStatus m_status;
        private bool m_isDisposed;
        /// <summary>
        /// Starts at 10 minutes until a caller sets TaskRerunDelayMinutes; nothing in this class
        /// reads it.
        /// </summary>
        private int m_taskRerunDelayMinutes = 10;

        protected TaskExecutor(TaskDesc desc, TaskContext context, ITaskStatus status)
        {
            m_desc = desc;
            Context = context;
            Status = status;
        }

        protected TaskDesc Desc
        {
            get { return m_desc; }
        }

        protected TaskContext Context
        {
            get { return m_context; }
            set { m_context = value; }
        }

        protected ITaskStatus Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        public int TaskRerunDelayMinutes
        {
            get { return m_taskRerunDelayMinutes; }
            set { m_taskRerunDelayMinutes = value; }
        }

        public abstract TaskStatus.CompletionStatus Run();

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already run, so the finalizer is suppressed and will not call
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        #endregion

        protected virtual void Dispose(bool isDisposing)
        {
            // Repeated calls, from Dispose or the finalizer, return here after the first one.
            if (m_isDisposed)
            {
                return;
            }
            m_isDisposed = true;
        }

        ~TaskExecutor()
        {
            Dispose(false);
        }
    }
}
