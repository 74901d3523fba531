/*
 * Runs the archive analysis for a recovery wizard page on a worker thread, and sends progress,
 * status text, button state and errors back to the page. PageActivated creates one UserAnalysisJob
 * on first use and launches it. The worker disables both buttons and runs DoTask, which reads the
 * topology, walks users and then groups through the archive directory, and saves the result. Each
 * helper posts a call to one of the page's On* methods, and skips it once MustStop is set. Stop
 * sets that flag, waits up to a second, then aborts the thread; both application exit and Dispose
 * reach it.
 */
using System;
using System.Collections;
using System.Threading;
using Microsoft.Win32;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

using log4net;
using TELLERA.Components.Synchronization;
using TELLERA.Components.Synchronization.Directory;
using TELLERA.Components.Database;
using TELLERA.Recovery.Archive;
using TELLERA.Components;

namespace TELLERA.Recovery.UI {
	///
	/// This page guides the user through the analysis job.
	/// Allows them to continue on to the synchronization or back to make changes.
	///
	public class ArchiveAnalysisPage : WizardPanelForm
	{
	    /// <summary>
	    /// Created on the first activation and reused by later ones, so each activation relaunches
	    /// the same job object.
	    /// </summary>
	    private UserAnalysisJob m_analysisjob;     // analysis job

	    /// <summary>
	    /// Static logger that DoTask uses for save and analysis failures; the job's lifecycle
	    /// messages go to its own instance logger.
	    /// </summary>
	    private static readonly ILog s_logger = log4net.LogManager.GetLogger(typeof(ArchiveAnalysisPage));

        private System.Windows.Forms.LinkLabel backButton;
        private System.Windows.Forms.LinkLabel ContinueButton;
        private System.Windows.Forms.ProgressBar m_analysisProgressBar;
        private System.Windows.Forms.Label m_statusLabel;

		/// 
		/// Required designer variable.
		/// 
        private System.ComponentModel.IContainer components = null;
        public ArchiveAnalysisPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Replaces the description with branded text, passing the designer text as the third
            // argument.
            TELLERA.Components.Utils.Brander b = TELLERA.Components.Utils.Brander.getInstance();
            label_Description.Text = b.getBrandedText("BrandingText", "RecoveryWizard.UI.ArchiveAnalysisPage.label_Description", label_Description.Text);
            // Hooks application exit so a running analysis thread is stopped before the process
            // ends.
            Application.ApplicationExit += new EventHandler(OnApplicationExit);
        }

        private void OnApplicationExit(object o, EventArgs e)
        {
            // Still null if the page was never activated, so there is nothing to stop.
            if (m_analysisjob != null)
            {
                m_analysisjob.Stop();
            }
        }
        /// 
        /// Clean up any resources being used, cleanup analysis Job.
        /// 
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The job's Dispose only calls Stop, so disposing the page also ends a running
            // analysis.
            if (m_analysisjob != null)
            {
                m_analysisjob.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_analysisProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_statusLabel = new System.Windows.Forms.Label();
            this.backButton = new System.Windows.Forms.LinkLabel();
            this.ContinueButton = new System.Windows.Forms.LinkLabel();
            this.panel1.SuspendLayout();

            this.panel1.Controls.Add(this.m_statusLabel);
            this.panel1.Controls.Add(this.m_analysisProgressBar);
            this.panel1.Controls.Add(this.ContinueButton);
            this.panel1.Controls.Add(this.backButton);
            this.panel1.Name = "panel1";
            this.panel1.Controls.SetChildIndex(this.backButton, 0);
            this.panel1.Controls.SetChildIndex(this.ContinueButton, 0);
            this.panel1.Controls.SetChildIndex(this.m_analysisProgressBar, 0);
            this.panel1.Controls.SetChildIndex(this.m_statusLabel, 0);
            this.panel1.Controls.SetChildIndex(this.label_Description, 0);

            this.label_Description.Name = "label_Description";
            this.label_Description.Text = "Please wait while TELLERA RecoveryManager analyzes the recovery archive and matches users in your mail system to their TELLERA mailboxes. This process may take several minutes, depending on the number of users in the recovery archive and in your mail system.";

            this.m_analysisProgressBar.Location = new System.Drawing.Point(32, 144);
            this.m_analysisProgressBar.Name = "m_analysisProgressBar";
            this.m_analysisProgressBar.Size = new System.Drawing.Size(592, 12);
            this.m_analysisProgressBar.TabIndex = 209;

            this.m_statusLabel.Location = new System.Drawing.Point(32, 120);
            this.m_statusLabel.Name = "m_statusLabel";
            this.m_statusLabel.Size = new System.Drawing.Size(592, 23);
            this.m_statusLabel.TabIndex = 210;
            this.m_statusLabel.Text = "Analyzing ...";
            this.m_statusLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;


            this.backButton.BackColor = System.Drawing.Color.Transparent;
            this.backButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.backButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.backButton.Location = new System.Drawing.Point(552, 392);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(40, 23);
            this.backButton.TabIndex = 211;
            this.backButton.TabStop = true;
            this.backButton.Text = "Back";
            this.backButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

            this.ContinueButton.BackColor = System.Drawing.Color.Transparent;
            this.ContinueButton.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ContinueButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ContinueButton.Location = new System.Drawing.Point(600, 392);
            this.ContinueButton.Name = "ContinueButton";
            this.ContinueButton.Size = new System.Drawing.Size(72, 23);
            this.ContinueButton.TabIndex = 210;
            this.ContinueButton.TabStop = true;
            this.ContinueButton.Text = "Continue";
            this.ContinueButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ContinueButton.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ContinueButton_LinkClicked);
            this.backButton.LinkClicked += new LinkLabelLinkClickedEventHandler(this.backButton_LinkClicked);

            this.Name = "ArchiveAnalysisPage";
            this.panel1.ResumeLayout(false);
        }

        /// <summary>
        /// Back stays disabled while the worker runs and is re-enabled when DoTask returns, whether
        /// it succeeded or not.
        /// </summary>
        private void backButton_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            PrevPanel();
        }

        /// <summary>
        /// Continue is re-enabled only when DoTask returned true, so moving forward requires a
        /// finished analysis.
        /// </summary>
        private void ContinueButton_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            NextPanel();
        }
        // we have changeover to go ahead and proceed with the analyze
        public override void PageActivated()
        {
            // The same job is reused; LaunchJob refuses to start while its previous thread is
            // still alive.
            if (m_analysisjob == null )
            {
                m_analysisjob = new UserAnalysisJob(this);
            }
            // The wait cursor is cleared either by the worker's finally block or here when the
            // launch fails.
            OnDisplayWaitCursor(true);
            if (!m_analysisjob.LaunchJob())
            {
                OnDisplayWaitCursor(false);
                MessageBox.Show("Error Launching User Analysis Job", "Error");
            }
        }
        #region UserAnalysisJob

        ///
        /// The job that does the work for user analysis
        /// 
        private class UserAnalysisJob : IDisposable
        {
            /// <summary>
            /// Logs thread start, stop and dispatch errors for this job.
            /// </summary>
            private readonly ILog m_logger = log4net.LogManager.GetLogger(typeof(UserAnalysisJob));

            private Thread m_jobthread;         // the thread that does the work
            /// <summary>
            /// Written by LaunchJob and Stop on the UI thread and polled by the worker between
            /// items and before every UI dispatch.
            /// </summary>
            private bool m_bStop;                 // flag to signal job to exit
            private ArchiveAnalysisPage m_page;     // page that user analysis job is tied to

            private ArchiveAnalysisPage Form 
            {
                get { return m_page;}
            }
            public UserAnalysisJob(ArchiveAnalysisPage page)
            {
                m_page = page;
            }
            public void Dispose()
            {
                Stop();
            }

            private bool MustStop
            {
                get { return m_bStop; }
                set { m_bStop = value; }
            }

            ///
            /// Stop the thread from doing its work/
            /// 
            public void Stop()
            {
                try
                {
                    // Does nothing when no thread was started or it has already finished.
                    if (m_jobthread != null && m_jobthread.IsAlive)
                    {
                        // The flag is set first so that DoTask's loops break at their next check
                        // and the helpers stop posting calls to the page.
                        MustStop = true;

                        // wait for the thread to stop
                        m_logger.Info("Waiting 1000 miliseconds for UserAnalysisJob Thread to Exit");
                        // DoTask checks the flag only between items, so one slow provider or
                        // directory call can outlast this one-second wait.
                        if (m_jobthread.Join(1000))
                        {
                            m_logger.Info("Ended Wait for UserAnalysisJob Thread");
                        }
                        else
                        {
                            // not stopping, kill it
                            m_logger.Info("aborting UserAnalysisJob because it did not respond in a timely fashion");
                            // Abort raises ThreadAbortException in the worker, which
                            // OnJobExecution logs; its finally block still runs, but posts nothing
                            // because MustStop is already true.
                            m_jobthread.Abort();
                        }
                        // Cleared so that the next LaunchJob creates a fresh thread.
                        m_jobthread = null;
                    }
                }
                catch (Exception e)
                {
                    m_logger.Error("UserAnalysisJob Disposed encounterd Exception", e);
                }
            }
            ///
            /// CAlled to Launch the background thread
            /// 
            public bool LaunchJob()
            {
                try
                {
                    // Allows only one worker at a time; a false result makes PageActivated show an
                    // error box.
                    if (m_jobthread == null || !m_jobthread.IsAlive)
                    {
                        // Reset because an earlier Stop may have left the flag set.
                        MustStop = false;
                        m_jobthread = new Thread(new ThreadStart(OnJobExecution));
                        m_jobthread.Start();
                        return true;
                    }
                    else
                    {
                        m_logger.Error("UserAnalysisJob LaunchJob will fail because job thread is already working");
                    }
                }
                catch (Exception e)
                {
                    m_logger.Error("UserAnalysisJob LaunchJob encounterd Exception", e);
                }
                return false;
            }

            // the thread that does the work of the job
            private void OnJobExecution()
            {
                try
                {
                    try
                    {
                        // Buttons are disabled before the work starts so the user can't navigate
                        // away in the middle of it.
                        EnableBackButton(false);
                        EnableContinueButton(false);
                        ShowWaitCursor(true);
                        // After a failure only Back comes back, which leaves the user a way to
                        // return and change settings.
                        if (DoTask())
                        {
                            // enable continue and back buttons if the thread exited cleanly
                            EnableContinueButton(true);
                            EnableBackButton(true);
                        }
                        else
                        {
                            // enable back button if the thread exited with an error
                            EnableBackButton(true);
                        }
                    }
                    catch (ThreadAbortException e)
                    {
                        // Reached when Stop aborts the thread; the buttons stay disabled in that
                        // case.
                        m_logger.Error("UserAnalysisJob OnJobExecution encounterd ThreadAbortException", e);
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("UserAnalysisJob OnJobExecution encounterd Exception", e);
                    }
                }
                finally
                {
                    // Runs after success, failure and abort alike; it posts nothing once MustStop
                    // is set.
                    ShowWaitCursor(false);
                }
            }

            // actuallys does the bulk of the job task
            private bool DoTask()
            {
                // Becomes false only for a brief analysis on a secondary sync manager, which skips
                // the group pass.
                bool analyzegroups = true;
                bool success = true;
                // Stays false on every early return; it is set true only after the save step has
                // run.
                bool bRet = false;

                try
                {
                    RecoveryArchiveDirectory archivedir = Form.Context.ArchiveDirectory;

                    using (IDirectorySyncProvider p = Form.Context.GetDirectoryProvider())
                    {
                        // A server share of about TotalCount/18: for 100 archive entries,
                        // (100+8)/9 = 12 and 12/2 = 6, so the range is 0..6*2+100+1 = 113. With 0
                        // entries the range is 0..1.
                        int numUsersProgress = ((archivedir.TotalCount + 8) / 9) / 2;
                        SetProgressRange(0, numUsersProgress * 2 + archivedir.TotalCount + 1);
                        SetStatusText("Analyzing servers ...");

                        // The topology feeds BeginAnalysis and, in a full analysis,
                        // GetDistributionLists too.
                        TopologyData topologydata = p.GetTopology();
                        archivedir.BeginAnalysis(topologydata, Form.Context.BriefAnalyze);

                        DoForwardProgress(numUsersProgress);

                        SetStatusText("Analyzing users ...");
                        IEnumerable userenumerable = null;
                        IEnumerable groupenumerable = null;

                        // Users and groups come from one of three places: the archive's own stored
                        // directory, the provider, or a mix of the two.
                        if (Form.Context.BriefAnalyze)
                        {
                            // On a secondary sync manager groups are skipped, and users come from
                            // the stored directory unless it is stale or returns null, in which
                            // case the provider is used.
                            if (Form.Context.ArchiveDirectory.IsSecondarySyncManager())
                            {
                                analyzegroups = false;

                                if (Form.Context.ArchiveDirectory.IsDirectoryDBStale() == false)
                                {
                                    userenumerable = archivedir.GetDirectoryEnumerable();
                                }

                                if (userenumerable == null)
                                {
                                    userenumerable = p.GetUserAccountEnumerable(new string[0]);
                                }
                            }
                            else
                            {
                                userenumerable = archivedir.GetDirectoryEnumerable();
                                groupenumerable = archivedir.GetGroupEnumerable();

                                // Without both enumerators the brief analysis can't go on; the
                                // last successful update value is reset, as the save failure path
                                // also does.
                                if (userenumerable == null || groupenumerable == null)
                                {
                                    archivedir.SetLastSuccessfulBDBDirUpdate("");
                                    ShowErrorMessageBox("Unable to get enumerators for either directory or group data", "Error");
                                    success = false;
                                }
                            }
                        }
                        else
                        {
                            // full analyze
                            userenumerable = p.GetUserAccountEnumerable(new string[0]);
                            groupenumerable = p.GetDistributionLists(topologydata);
                        }
                        
                        // Returns false before any user is touched; OnJobExecution then re-enables
                        // only Back.
                        if (!success || MustStop) return bRet;
                        foreach (object obj in userenumerable)
                        {
                            if (MustStop) break;
                            DirectoryUser u;
                            // Items may be DirectoryUser or UserAccount; a UserAccount is wrapped,
                            // and one without email addresses is logged and skipped. Any other
                            // type reports an error and ends the loop.
                            if (obj is DirectoryUser)
                            {
                                u = (DirectoryUser)obj;
                            }
                            else if (obj is UserAccount)
                            {
                                UserAccount ua = (UserAccount)obj;
                                if(ua.EmailAddresses == null || ua.EmailAddresses.Count == 0)
                                {
                                    m_logger.Error("Skipping user " + ua.DisplayName + " with DN " + ua.DistinguishedName);
                                    continue;
                                }
                                u = new DirectoryUser(ua);
                            }
                            else
                            {
                                m_logger.Error("Invalid cast");
                                ShowErrorMessageBox("Unable to complete archive analysis: Invalid Cast", "Error");
                                success = false; 
                                break;
                            }

                            // Progress advances only for items that UpdateMailbox reports true
                            // for, so the user share may not fill completely.
                            if (archivedir.UpdateMailbox(u, Form.Context.BriefAnalyze))
                            {
                                DoForwardProgress();
                            }
                        }

                        // A stop or an unusable item ends the job here, before the group pass and
                        // the save.
                        if (!success || MustStop) return bRet;

                        m_logger.Debug("Matched Users " + archivedir.MatchedCount);

                        if (analyzegroups)
                        {                       
                            SetStatusText("Analyzing groups. This may take a while ...");
                            // groupenumerable is non-null here, because analyzegroups is still
                            // true only in a full analysis or after the brief primary check
                            // passed.
                            foreach (DistributionList dl in groupenumerable)
                            {
                                if (MustStop) break;

                                // Two steps per group; steps that would pass the maximum are
                                // dropped by OnForwardProgress.
                                DoForwardProgress();
                                archivedir.UpdateGroup(dl, Form.Context.BriefAnalyze);
                                DoForwardProgress();
                            }
                        }

                        if (!success || MustStop) return bRet;

                        try
                        {
                            SetStatusText("Saving analysis results ...");
                            archivedir.SaveStatus();
                            // The timestamp is recorded only after a full analysis, in the
                            // round-trip "o" format.
                            if (Form.Context.BriefAnalyze == false)
                            {
                                archivedir.SetLastSuccessfulBDBDirUpdate(DateTime.Now.ToString("o"));
                            }
                        }
                        catch (Exception e)
                        {
                            s_logger.Error("Can't save status", e);
                            ShowErrorMessageBox("Unable to save status to " + archivedir.StatusFileName + ": " + e.Message, "Error");
                            archivedir.SetLastSuccessfulBDBDirUpdate("");
                            success = false;
                        }
                        // Fills the bar however many steps were actually taken before.
                        DoMaximumForwardProgress();
                        SetStatusText("Archive analysis complete ...");
                        bRet = true;
                    }
                }
                catch (Exception e)
                {
                    s_logger.Error("Exception in archive analysis", e);
                    ShowErrorMessageBox("Unable to complete archive analysis: " + e.Message, "Error");
                }

                return bRet;
            }

            /// <summary>
            /// These delegate types match the signatures of the page's On* methods so they can be
            /// passed to BeginInvoke.
            /// </summary>
            private delegate void DisplayWaitCursorCallBack(bool start);
            private delegate void EnableButtonCallBack(bool Enabled);
            private delegate void ShowDisplayErrorCallBack(string errorMsg, string errorCaption);
            private delegate void SetProgressRangeCallBack(int from, int to);
            private delegate void SetStatusTextCallBack(string statusTex);

    #region - delegate caller methods
            private void DoMaximumForwardProgress()
            {
                // -1 is the value OnForwardProgress reads as "jump to the maximum".
                DoForwardProgress(-1);
            }
            private void DoForwardProgress()
            {
                DoForwardProgress(1);
            }
            // advance the progress bar on the page's thread
            private void DoForwardProgress(int addvalue)
            {
                // Every helper follows this pattern: it posts nothing once stopping, and it logs
                // any dispatch exception so the worker carries on.
                if (!MustStop)
                {
                    try
                    {
                        // The only helper that goes through SafeInvoke with a closure instead of
                        // BeginInvoke with an argument array.
                        Form.SafeInvoke(() => m_page.OnForwardProgress(addvalue), false, "OnForwardProgress-m_analysisProgressBar");
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("UserAnalysisJob.DoForwardProgress Error Occurred", e);
                    }
                }
            }
            private void SetProgressRange(int minimum, int maximum)
            {
                if (!MustStop)
                {
                    try
                    {
                        object[] methodattr = { minimum, maximum };
                        // BeginInvoke returns without waiting; the posted calls run on the page's
                        // UI thread.
                        m_page.BeginInvoke(new SetProgressRangeCallBack(m_page.OnSetProgressRange), methodattr);
	                        
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("UserAnalysisJob.SetProgressRange Error Occurred", e);
                    }
                }
            }
            private void SetStatusText(string statustext)
            {
                if (!MustStop)
                {
                    try
                    {
                        object[] methodattr = { statustext };
                        m_page.BeginInvoke(new SetStatusTextCallBack(m_page.OnSetStatusText), methodattr);
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("UserAnalysisJob.SetStatusText Error Occurred", e);
                    }
                }
            }
            private void ShowErrorMessageBox(string errorMsg, string msgBoxCaption)
            {
                if (!MustStop)
                {
                    try
                    {
                        object[] methodattr = { errorMsg, msgBoxCaption };
                        // The worker does not wait for the error box to be dismissed and goes
                        // straight on to its return path.
                        m_page.BeginInvoke(new ShowDisplayErrorCallBack(m_page.OnDisplayError), methodattr);
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("UserAnalysisJob.ShowErrorMessageBox Error Occurred", e);
                    }
                }
            }

            private void EnableContinueButton(bool enable)
            {
                if (!MustStop)
                {
                    try
                    {
                        object[] methodattr = { enable };
                        m_page.BeginInvoke(new EnableButtonCallBack(m_page.OnEnableContinueButton), methodattr);
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("UserAnalysisJob.EnableContinueButton Error Occurred", e);
                    }
                }
            }
            private void EnableBackButton(bool enable)
            {
                if (!MustStop)
                {
                    try
                    {
                        object[] methodattr = { enable };
                        m_page.BeginInvoke(new EnableButtonCallBack(m_page.OnEnableBackButton), methodattr);
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("UserAnalysisJob.EnableBackButton Error Occurred", e);
                    }
                }
            }
            private void ShowWaitCursor(bool start)
            {
                if (!MustStop)
                {
                    try
                    {
                        object[] methodattr = { start };
                        m_page.BeginInvoke(new DisplayWaitCursorCallBack(m_page.OnDisplayWaitCursor), methodattr);
                    }
                    catch (Exception e)
                    {
                        m_logger.Error("UserAnalysisJob.EnableBackButton Error Occurred", e);
                    }
                }
            }
            #endregion - delegate callers
        }
        #endregion - UserAnalysisJob

        /// <summary>
        /// Enabling Back also resets the cursor; this happens on both the success and the failure
        /// path.
        /// </summary>
        private void OnEnableBackButton(bool Enabled)
        {
            if (Enabled)
            {
                Cursor.Current = Cursors.Default;
            }
            backButton.Enabled = Enabled;
        }

        private void OnEnableContinueButton(bool enabled)
        {
            ContinueButton.Enabled = enabled;
        }

        /// <summary>
        /// Called directly by PageActivated and, from the worker, through ShowWaitCursor.
        /// </summary>
        private void OnDisplayWaitCursor(bool start)
        {
            if(start)
            {
                Cursor.Current = Cursors.WaitCursor;
            }
            else
            {
                Cursor.Current = Cursors.Default;
            }
        }
        private void OnForwardProgress(int addvalue)
        {
            // With the bar at 112 of 113, adding 2 is ignored rather than pushing Value past
            // Maximum, which would throw.
            if (-1 == addvalue)
            {
                m_analysisProgressBar.Value = m_analysisProgressBar.Maximum;
            }
            else if(m_analysisProgressBar.Maximum >= addvalue + m_analysisProgressBar.Value) 
            {
                m_analysisProgressBar.Value += addvalue;
            }
        }

        private void OnSetProgressRange(int from, int to)
        {
            // Ignores empty or inverted ranges. Value is reset so a relaunch starts from empty;
            // the only caller passes 0 as from, so 0 is inside the range.
            if (to > from)
            {
                m_analysisProgressBar.Minimum = from;
                m_analysisProgressBar.Value = 0;
                m_analysisProgressBar.Maximum = to;
            }
        }

        private void OnSetStatusText(string statusTex)
        {
            m_statusLabel.Text = statusTex;
            // Repaints the label at once instead of waiting for the next paint message.
            m_statusLabel.Update();
        }

        private void OnDisplayError(string errorMsg, string errorCaption)
        {
            // Owned by the page, so the box is modal to it.
            MessageBox.Show(this, errorMsg, errorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
