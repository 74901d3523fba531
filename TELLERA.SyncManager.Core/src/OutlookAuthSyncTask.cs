/*
 * Runs an Outlook authentication token update as a sync task. OnExecuteTask reads the task
 * parameters and sets the rewrite flag from them. It then chooses between updating all users and
 * updating one user, and hands the work to a PrepOutlookAuthentication instance. That instance
 * returns 0 or non-zero, which becomes Completed or Failed, and its message becomes the task's
 * status text.
 */
using System;

using TELLERA.Components.Synchronization;

namespace TELLERA.SyncManager.Core
{
    public class OutlookAuthSyncTask : TaskExecutor
    {
        /// <summary>
        /// Set at the start of OnExecuteTask and read later by UpdateSingleUser, so the update
        /// helpers must only run after OnExecuteTask has assigned it.
        /// </summary>
        private OutlookAuthTaskParameters m_params;

        /// <summary>
        /// Determines if the task allows Outlook authentication info to be
        /// overwritten.
        /// (1 does, otherwise false)
        /// </summary>
        private bool EnableRewrite { get; set; }

        public OutlookAuthSyncTask(TaskDesc desc, TaskExecutorContext context, ITaskStatus status)
            : base(desc, context, status)
        {
        }

        #region Implementation

        public override TaskState OnExecuteTask(RunType runType)
        {
            TaskState result;

            try
            {
                result = TaskState.Failed;

                m_params = (OutlookAuthTaskParameters)Desc.Parameters;

                // Only the value 1 turns rewriting on; 0, 2 or any other value turns it off.
                if (m_params.OverwriteTokenAuthentication == 1)
                {
                    m_logger.Debug("Overwrite Token Authentication is enabled");
                    EnableRewrite = true;
                }
                else
                {
                    m_logger.Debug("Overwrite Token Authentication is disabled");
                    EnableRewrite = false;
                }

                // The check only logs a warning; the update still runs even when directory sync is
                // blocked by active users.
                if (!TaskExecutorContext.SynchronizationComponent.CanSyncDirectory(runType))
                {
                    m_logger.Warn("Currently, there is active user(s). If your mailboxes are inaccesible, then Outlook Auth will fail for those users.");
                }

                // Scheduled runs always update every user, and ManualRunUpdateMode is ignored for
                // them.
                if (runType == RunType.SCHEDULED)
                {
                    m_logger.Debug("Scheduled run - Outlook Authentication update for all users");
                    result = UpdateAllUsers();
                }
                else // Manual run now
                {
                    m_logger.Debug("Manual run - Outlook Authentication update");

                    // Mode 0 updates all users and mode 1 updates only
                    // ManualRunUserSMTPEmailAddress; any other value fails without touching a
                    // mailbox.
                    switch (m_params.ManualRunUpdateMode)
                    {
                        case 0:
                            result = UpdateAllUsers();
                            break;
                        case 1:
                            result = UpdateSingleUser();
                            break;
                        default:
                            m_logger.Error("Incorrect update mode: " + m_params.ManualRunUpdateMode);
                            result = TaskState.Failed;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // An ApplicationException thrown by the PrepOutlookAuthentication constructor when
                // a provider is missing also ends up here, and its message becomes the status
                // text.
                m_logger.Error("Error when trying to perform OutlookAuth sync", e);
                Status.Text = e.Message;
                result = TaskState.Failed;
            }
            return result;
        }

        private TaskState UpdateAllUsers()
        {
            m_logger.Info("Executing task - Update Outlook Authentication for all users");

            Status.Text = "Updating Outlook Authentication for all users";

            // The using block disposes the helper, and with it the directory and mailbox providers
            // it took, at the end of every run.
            using (PrepOutlookAuthentication prepOutlook = new PrepOutlookAuthentication(EnableRewrite))
            {
                string msg = string.Empty;
                // An exit code of 0 means success; whatever message the helper left is shown in
                // both outcomes.
                if (prepOutlook.UpdateAllUsers(out msg) == 0)
                {
                    Status.Text = msg;
                    return TaskState.Completed;
                }

                Status.Text = msg;
                return TaskState.Failed;
            }
        }

        private TaskState UpdateSingleUser()
        {
            Status.Text = "Updating Outlook Authentication for " + m_params.ManualRunUserSMTPEmailAddress;

            m_logger.Info("Executing task - Update Outlook Authentication update for single user: " + m_params.ManualRunUserSMTPEmailAddress);

            using (PrepOutlookAuthentication prepOutlook = new PrepOutlookAuthentication(EnableRewrite))
            {
                string msg = string.Empty;
                if (prepOutlook.UpdateSingleUSer(m_params.ManualRunUserSMTPEmailAddress, out msg) == 0)
                {
                    Status.Text = msg;
                    return TaskState.Completed;
                }
                Status.Text = msg;
                return TaskState.Failed;
            }
        }

        #endregion
    }
}
