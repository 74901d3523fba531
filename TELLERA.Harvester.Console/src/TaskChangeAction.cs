using System;
using TELLERA.Harvester.HarvesterCore;

namespace TELLERA.Harvester.Console
{
    /// <summary>
    /// Describes the action taken on a task.
    /// </summary>
    public abstract class TaskChangeAction
    {

        /// <summary>
        /// No change is carried out on this task.
        /// </summary>
        public static readonly TaskChangeAction None = new NoChangeAction();
        
        /// <summary>
        /// The task should be created in the manager.
        /// </summary>
        public static readonly TaskChangeAction Create = new CreateChangeAction();

        /// <summary>
        /// The task has been updated in the manager.
        /// </summary>
        public static readonly TaskChangeAction Update = new UpdateChangeAction();
        
        /// <summary>
        /// The task has been deleted from the manager.
        /// </summary>
        public static readonly TaskChangeAction Delete = new DeleteChangeAction();

        /// <summary>
        /// Commits the change to the task manager.
        /// </summary>
        /// <param name="manager">The task manager to commit the change to.</param>
        /// <param name="task">The task to commit the change for.</param>
        /// <returns>True if the change was committed successfully.</returns>
        /// <exception cref="ArgumentNullException">manager is null. -or- task is null.</exception>
        public abstract bool CommitChange(ITaskManager manager, TaskDesc task);

        /// <summary>
        /// Commits nothing and never touches the arguments, so null manager or task does not throw
        /// here.
        /// </summary>
        private class NoChangeAction: TaskChangeAction
        {
            /// <summary>
            /// Commits the change to the task manager.
            /// </summary>
            /// <param name="manager">The task manager to commit the change to.</param>
            /// <param name="task">The task to commit the change for.</param>
            /// <returns>Always false, as nothing is changed.</returns>
            public override bool CommitChange(ITaskManager manager, TaskDesc task)
            {
                // False means nothing was committed, the same result a failed save or delete
                // reports.
                return false;
            }
        }

        /// <summary>
        /// Create and Update both go through SaveTask, so the manager, not this action, decides
        /// whether a task is new or existing.
        /// </summary>
        private class CreateChangeAction: TaskChangeAction
        {
            /// <summary>
            /// Commits the change to the task manager.
            /// </summary>
            /// <param name="manager">The task manager to commit the change to.</param>
            /// <param name="task">The task to commit the change for.</param>
            /// <returns>True if the change was committed successfully.</returns>
            /// <exception cref="ArgumentNullException">manager is null. -or- task is null.</exception>
            public override bool CommitChange(ITaskManager manager, TaskDesc task)
            {
                // Both arguments are checked before any manager call, so a null task never reaches
                // the manager.
                if (manager == null)
                {
                    throw new ArgumentNullException("manager");
                }
                if (task == null)
                {
                    throw new ArgumentNullException("task");
                }
                // The result is the manager's own success flag, passed through unchanged.
                return manager.SaveTask(task);
            }
        }

        /// <summary>
        /// Same body as Create; the two are separate instances so callers can tell them apart by
        /// reference against Create and Update.
        /// </summary>
        private class UpdateChangeAction: TaskChangeAction
        {
            /// <summary>
            /// Commits the change to the task manager.
            /// </summary>
            /// <param name="manager">The task manager to commit the change to.</param>
            /// <param name="task">The task to commit the change for.</param>
            /// <returns>True if the change was committed successfully.</returns>
            /// <exception cref="ArgumentNullException">manager is null. -or- task is null.</exception>
            public override bool CommitChange(ITaskManager manager, TaskDesc task)
            {
                if (manager == null)
                {
                    throw new ArgumentNullException("manager");
                }
                if (task == null)
                {
                    throw new ArgumentNullException("task");
                }
                return manager.SaveTask(task);
            }
        }
        
        /// <summary>
        /// Deletion is by ID only; no other field of the task is sent to the manager.
        /// </summary>
        private class DeleteChangeAction: TaskChangeAction
        {
            /// <summary>
            /// Commits the change to the task manager.
            /// </summary>
            /// <param name="manager">The task manager to commit the change to.</param>
            /// <param name="task">The task to commit the change for.</param>
            /// <returns>True if the change was committed successfully.</returns>
            /// <exception cref="ArgumentNullException">manager is null. -or- task is null.</exception>
            public override bool CommitChange(ITaskManager manager, TaskDesc task)
            {
                // The task must be non-null even though only its ID is used.
                if (manager == null)
                {
                    throw new ArgumentNullException("manager");
                }
                if (task == null)
                {
                    throw new ArgumentNullException("task");
                }
                // The manager's result is returned as is, and false counts as not committed.
                return manager.DeleteTask(task.ID);
            }
        }
    }
}
