/*
 * Downloads a recovery archive over HTTP into a local file while a modal dialog shows progress.
 * The constructor opens the target file, builds an authorized request and starts an asynchronous
 * response; callback then runs off the UI thread, copying the body in 4096-byte chunks and routing
 * every control update through Invoke. The cancel button and the download loop share m_status:
 * clicking sets CANCELLED, and the loop checks it between chunks. A completed download matching
 * the archive's size ends as DONE (read through IsSuccessful); a cancelled or failed one deletes
 * the partial file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Net;
using log4net;
using TELLERA.Components.Recovery;
using TELLERA.Recovery.UI.Util;

namespace TELLERA.Recovery.UI {
	/// <summary>
    /// A custom <code>Dialog</code> for displaying the download progress bar.
	/// </summary>
	public class DownloadProgressForm : System.Windows.Forms.Form {
		private System.Windows.Forms.Label downloadDesc;
		private System.Windows.Forms.Label downloadStatus;
		private System.Windows.Forms.ProgressBar progress;
		private System.Windows.Forms.Button cancelButton;
        private System.ComponentModel.Container components = null;
        private System.Net.HttpWebRequest m_request;
        /// <summary>
        /// Starts at STARTING, the enum's default value, since no line assigns it before callback
        /// or cancelButton_Click reads it.
        /// </summary>
        private DownloadStatus m_status;
        private System.IO.FileStream m_outputStream;
        private System.Windows.Forms.CheckBox closeWhenDone;
		private long m_expectedSize;
        private string m_fileName;
        public DownloadProgressForm(RecoveryArchive archive, string filename) {
            InitializeComponent();
            progress.Value = 0;
            downloadDesc.Text = "Downloading recovery archive to " + filename;
            downloadStatus.Text = "Starting download ...";
	    m_fileName = filename;
            m_expectedSize = archive.Size;
            // FileMode.Create truncates an existing file with this name before any bytes arrive.
            m_outputStream = new FileStream(m_fileName, FileMode.Create, FileAccess.Write);
            m_request = (HttpWebRequest) WebRequest.Create(archive.URL);
            String userAuthenticationString = RecoveryContext.Instance.GetHttpRequestAuthenticationHeader();
            m_request.Headers.Add(HttpRequestHeader.Authorization, userAuthenticationString);
            // The callback updates the dialog through Invoke, which needs the window handle.
            CreateHandle();
            m_request.BeginGetResponse(callback, m_request);
        }
        #region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if( disposing && (components != null) ) {
				components.Dispose();
			}
            base.Dispose(disposing);
            // Closes the output file when the dialog is disposed.
            if(m_outputStream != null) {
                m_outputStream.Dispose();
            }
        }
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.progress = new System.Windows.Forms.ProgressBar();
			this.cancelButton = new System.Windows.Forms.Button();
			this.downloadDesc = new System.Windows.Forms.Label();
			this.downloadStatus = new System.Windows.Forms.Label();
            this.closeWhenDone = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// progress
			// 
			this.progress.Location = new System.Drawing.Point(8, 141);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(328, 12);
			this.progress.TabIndex = 0;
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new System.Drawing.Point(344, 136);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// downloadDesc
			// 
			this.downloadDesc.Location = new System.Drawing.Point(16, 16);
			this.downloadDesc.Name = "downloadDesc";
			this.downloadDesc.Size = new System.Drawing.Size(400, 56);
			this.downloadDesc.TabIndex = 2;
			// 
			// downloadStatus
			// 
			this.downloadStatus.Location = new System.Drawing.Point(16, 88);
			this.downloadStatus.Name = "downloadStatus";
			this.downloadStatus.Size = new System.Drawing.Size(400, 16);
			this.downloadStatus.TabIndex = 2;
			// 
            // closeWhenDone
            // 
            this.closeWhenDone.Checked = true;
            this.closeWhenDone.CheckState = System.Windows.Forms.CheckState.Checked;
            this.closeWhenDone.Location = new System.Drawing.Point(24, 112);
            this.closeWhenDone.Name = "closeWhenDone";
            this.closeWhenDone.Size = new System.Drawing.Size(264, 16);
            this.closeWhenDone.TabIndex = 3;
            this.closeWhenDone.Text = "Close this dialog after download completes";
			// 
			// DownloadProgressForm
			// 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(426, 167);
            this.ControlBox = false;
            this.Controls.AddRange(
                new System.Windows.Forms.Control[] {
                    this.closeWhenDone,
                    this.downloadDesc,
                    this.cancelButton,
                    this.progress,
                    this.downloadStatus});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DownloadProgressForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Downloading ...";
			this.ResumeLayout(false);
		}
        #endregion

        #region Download and Status Mgmt

        private static readonly ILog s_logger = LogManager.GetLogger(typeof(DownloadProgressForm));
        private enum DownloadStatus { STARTING, IN_PROGRESS, CANCELLED, FAILED, DONE };

        public bool IsSuccessful { get { return m_status == DownloadStatus.DONE; } }
        /// <summary>
        /// Closes the output stream before deleting so the file is no longer held open by this
        /// form.
        /// </summary>
        private void cleanupTarget() {
            m_outputStream.Close();
                File.Delete(m_fileName);
        }
        // This method is executed when the first byte of the response arrives
        private void callback(IAsyncResult ar) {
            try {
                // Cancel was clicked while waiting for the response, so nothing is read: the
                // dialog closes and the empty target is deleted.
                if(m_status == DownloadStatus.CANCELLED) {
                    Invoke((MethodInvoker) delegate { Close(); });
                    cleanupTarget();
                    return;
                }
                System.Net.HttpWebResponse response =
                    (System.Net.HttpWebResponse) m_request.EndGetResponse(ar);
                // Clearing the request leaves the IN_PROGRESS branch of cancelButton_Click, which
                // only sets the status, as the way to stop.
                m_request = null;
                m_status = DownloadStatus.IN_PROGRESS;
                long bytesPerProgressUpdate = 0;
            	String messageFormat;
                // A length of zero or less, such as an unknown length, leaves
                // bytesPerProgressUpdate at 0, so the bar is never advanced and only the byte
                // count is shown.
                if(response.ContentLength <= 0) {
                    Invoke((MethodInvoker) delegate { progress.Enabled = false; });
                    messageFormat = "Received {0}";
            	} else {
                    messageFormat = "Received {0} of " + SizeFormatter.getInstance().format(response.ContentLength);
                    Invoke((MethodInvoker) delegate {
                        progress.Enabled = true;
                        // One bar step per 4 pixels. With width 328 the maximum is 82; for
                        // 1,000,000 bytes the ceiling division gives 1,000,081 / 82 = 12,196 bytes
                        // per step, so the value tops out at 81 and never exceeds 82.
                        progress.Maximum = progress.Width / 4;
                        bytesPerProgressUpdate = (response.ContentLength + progress.Maximum - 1) /
                            progress.Maximum;
                    });
                }
                Stream rstream = response.GetResponseStream();
                int read;
                long totalRead = 0;
                int bufferSize = 4096;
                byte[] buffer = new byte[bufferSize];
                // The status is tested before each read, so a cancel takes effect after the
                // current chunk has been written.
                while(m_status == DownloadStatus.IN_PROGRESS &&
                    ((read = rstream.Read(buffer, 0, bufferSize)) > 0)) {
                    totalRead += read;
                    m_outputStream.Write(buffer, 0, read);
                    Invoke((MethodInvoker) delegate {
                        if(bytesPerProgressUpdate > 0) {
                            progress.Value = (int)(totalRead / bytesPerProgressUpdate);
                        }
                        downloadStatus.Text = String.Format(messageFormat,
                            SizeFormatter.getInstance().format(totalRead));
                    });
                }
                response.Close();	
                if(m_status == DownloadStatus.CANCELLED) {
                    Invoke((MethodInvoker) delegate { Close(); });
                    cleanupTarget();
                } else {
                    // Fills the bar even when no length was known.
                    Invoke((MethodInvoker) delegate { progress.Value = progress.Maximum; });
                    // Compared against the archive's declared size, not the response length; any
                    // mismatch is thrown and handled by the catch block below.
                    if(totalRead == m_expectedSize) {
                        m_outputStream.Close();
                        m_status = DownloadStatus.DONE;
                        Invoke((MethodInvoker) delegate {
                            if(closeWhenDone.Checked) {
                                this.Close();
                            } else {
                                this.cancelButton.Text = "Close";
                                this.downloadStatus.Text = "Download complete";
                            }
                        });
                    } else {
                        throw new ApplicationException("server cannot retrieve archive");
                    }
                }		
            } catch(Exception e) {
                s_logger.Error("Error during download of " + m_fileName, e);
                cleanupTarget();
                m_status = DownloadStatus.FAILED;
                Invoke((MethodInvoker) delegate {
                    System.Windows.Forms.MessageBox.Show(this, "Download failed: " + e.Message,
                        "Download Error", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    this.Close();
                });
            }
        }

        /// <summary>
        /// The reaction depends on how far the download has got; in FAILED or DONE the button just
        /// closes the dialog.
        /// </summary>
        private void cancelButton_Click(object sender, System.EventArgs e) {
        	switch(m_status) {
        	case DownloadStatus.STARTING:
        		// cancel the request
                m_request.Abort();
                m_status = DownloadStatus.CANCELLED;
                break;
        	case DownloadStatus.IN_PROGRESS:
        		// cancel after buffer write, outside the HTTP request
                m_status = DownloadStatus.CANCELLED;
                break;
        	default:
        		Close();
        		break;
        	}
        }

        #endregion
	}
}
