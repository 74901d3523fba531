/*
 * Provides a user control that lists recovery archives and turns the user's choice into an opened
 * archive in the recovery context. populateArchiveList fills the list from getIndexFiles, tagging
 * each row with its RecoveryArchive and appending an untagged "Open local archive" row. Selection
 * and double-click handlers enable Continue on the owning ArchiveSelectForm, which must be
 * assigned before either runs. openSelectedArchive makes sure the work folder exists, then either
 * browses for a local file or downloads the tagged archive, and finally opens it through Context.
 */
namespace TELLERA.Recovery.UI
{
	using System;
	using System.IO;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using log4net;

	using TELLERA.Components;
	using TELLERA.Components.Utils;
	using TELLERA.Components.Recovery;

	public partial class ArchiveSelector : System.Windows.Forms.UserControl
	{
		protected static readonly ILog s_logger = LogManager.GetLogger(typeof(ArchiveSelector));

		protected System.Windows.Forms.ListView archiveList;
		protected System.Windows.Forms.ColumnHeader columnName;
		protected System.Windows.Forms.ColumnHeader columnMailboxes;
		protected System.Windows.Forms.ColumnHeader columnMessages;
		protected ArchiveSelectForm m_archiveSelectForm;
		protected System.Windows.Forms.OpenFileDialog openFileDialog;
		
		protected System.Windows.Forms.ImageList archiveImageList;
		protected System.ComponentModel.IContainer components;

		protected string m_ralneVia = "TELLERA Recovery";
		protected string m_filterString = @"(*.tellera)|*.tellera|All files (*.*)|*.*||""";


		public ArchiveSelector()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// When the branded filter differs from the designer's default, it is prepended to
			// m_filterString with a space; when they match, the default filter stays as it is.
			Brander brander = Brander.getInstance();
			m_ralneVia = brander.getBrandedText("BrandingText", "RecoveryWizard.UI.ArchiveSelectForm.m_ralneVia", m_ralneVia);
			string filterString = brander.getBrandedText("BrandingText", "RecoveryWizard.UI.ArchiveSelectForm.openFileDialog.Filter", openFileDialog.Filter);
			if (!filterString.Equals(openFileDialog.Filter)) {
				openFileDialog.Filter = filterString + " " + m_filterString;
			}
		}


		public ArchiveSelectForm ArchiveSelectForm
		{
			get { return m_archiveSelectForm; }
			set { m_archiveSelectForm = value; }
		}

		public RecoveryContext Context
		{
			get { return RecoveryApplication.Context; }
		}

		protected void ArchiveList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Continue is enabled for the untagged local-archive row or for an archive that has a
			// URL, since downloadArchive returns null without one.
			if (archiveList.SelectedItems.Count > 0) {
				ListViewItem selectedItem = archiveList.SelectedItems[0];
				RecoveryArchive archive = (RecoveryArchive)selectedItem.Tag;
				m_archiveSelectForm.ContinueEnabled = (archive == null) || (archive.URL != null);
			} else {
				m_archiveSelectForm.ContinueEnabled = false;
			}
		}

		protected void ArchiveList_DoubleClick(object sender, System.EventArgs e)
		{
			// Continue runs only after the archive has actually been opened; a cancelled dialog or
			// a failed download leaves the wizard on this page.
			if ((archiveList.SelectedItems.Count > 0) && openSelectedArchive()) {
				m_archiveSelectForm.Continue();
			}
		}

		public bool openSelectedArchive()
		{
			bool success = false;
			string dirname = m_archiveSelectForm.WorkPath;
			if (!Directory.Exists(dirname)) {
				if (MessageBox.Show(this, "Directory " + dirname + " doesn't exist. Create directory?", m_ralneVia, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes) {
					return false;
				}

				try {
					Directory.CreateDirectory(dirname);
				} catch (Exception ex) {
					MessageBox.Show(this, "Unable to create directory " + dirname + ": " + ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					return false;
				}
			}

			// Set before downloadArchive, which builds the target file path from LocalArchivePath.
			Context.Options.LocalArchivePath = dirname;

			string archiveName;
			ListViewItem selectedItem = archiveList.SelectedItems[0];
			string contentUrl = null;
			// An untagged row is the local-archive entry, so the user picks a file; contentUrl
			// stays null for it.
			if (selectedItem.Tag == null) {
				openFileDialog.InitialDirectory = dirname;
				if (openFileDialog.ShowDialog(m_archiveSelectForm.RecoveryWizard) != System.Windows.Forms.DialogResult.OK) {
					return false;
				}
				archiveName = openFileDialog.FileName;
			} else {
				RecoveryArchive archive = (RecoveryArchive)selectedItem.Tag;

				archiveName = downloadArchive(archive);
				if (archiveName == null) {
					return false;
				}
				contentUrl = archive.ContentURL;
			}

			string message;
			// Options are saved only on success, which persists the chosen work folder.
			if (Context.OpenArchiveFile(archiveName, contentUrl, Context.Options.LocalArchivePath, out message)) {
				Context.Options.Save();
				success = true;
			} else {
				MessageBox.Show(message, m_ralneVia, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
			}

			return success;
		}

		public void populateArchiveList()
		{
			archiveList.Items.Clear();
			archiveList.Items.Add("Downloading list of recovery archives ...");
			// Forces a repaint so the placeholder row is visible while the blocking index download
			// runs.
			m_archiveSelectForm.RecoveryWizard.Update();

			ICollection archiveIndexes;
			// Repeats until getIndexFiles succeeds or the user presses Cancel, which yields an
			// empty list. The finally block restores the cursor after every attempt.
			while (true) {
				Cursor originalCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				try {
					archiveIndexes = getIndexFiles();
					break;
				} catch (Exception ex)
				{
					s_logger.Error("Unable to download archive index list", ex);
					if (MessageBox.Show(m_archiveSelectForm.RecoveryWizard, "Unable to download list of archives. " + ex.Message, "Error", MessageBoxButtons.RetryCancel, MessageBoxIcon.Hand) == DialogResult.Cancel) {
						archiveIndexes = new RecoveryArchive[] {};
						break;
					}
				} finally {
					Cursor.Current = originalCursor;
				}
			}

			archiveList.Items.Clear();

			string mailboxCount;
			string messageCount;
			string name;
			ListViewItem item;
			foreach (RecoveryArchive archive in archiveIndexes) {
				// Negative counts show as blank; "#,###" renders 1234567 as "1,234,567" and
				// renders 0 as an empty string.
				mailboxCount = (archive.MailboxCount < 0) ? "" : archive.MailboxCount.ToString("#,###");
				messageCount = (archive.MessageCount < 0) ? "" : archive.MessageCount.ToString("#,###");
				name = archive.Name;
				// Size doubles as a status: 0 marks an archive still being built and a negative
				// size marks one that is offline. iconIndex applies the same rule to choose the
				// icon.
				if (archive.Size == 0) {
					name = "[Archiving...] " + name;
				} else if (archive.Size < 0) {
					name = "[Offline] " + name;
				}
				item = archiveList.Items.Add(new ListViewItem(new string[] { name, mailboxCount, messageCount }, iconIndex(archive.Size)));
				item.Tag = archive;
			}

			// Image 1 is reserved for this row; iconIndex hands out only 0, 2 and 3.
			archiveList.Items.Add("Open local archive ...", 1);
			// Nothing is selected after repopulating, so Continue starts out disabled.
			m_archiveSelectForm.ContinueEnabled = false;
		}

		public void clear()
		{
			archiveList.Items.Clear();
		}

		protected int iconIndex(long size)
		{
			if (size == 0) return 3; // archiving in progress
			if (size < 0) return 2; // offline archive
			return 0;
		}

		protected string downloadArchive(RecoveryArchive archive)
		{
			if (archive.URL == null) return null;

			string archiveName = FileUtils.CreateVaildFileName(archive.Name);
			string archiveFileName = Path.Combine(Context.Options.LocalArchivePath, archiveName) + ".tellera";
			FileInfo archiveFile = new FileInfo(archiveFileName);
			// An existing file whose length equals archive.Size is reused without downloading
			// again.
			if (archiveFile.Exists) {
				if (archiveFile.Length == archive.Size) {
					return archiveFileName;
				} else {
					if (MessageBox.Show(archiveFileName + " already exists.\r\nOverwrite?", m_ralneVia, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == DialogResult.No) {
						return null;
					} else {
						archiveFile.Delete();
						// The side files share the archive's base name, for example
						// "C:\arc\Q1.tellera" gives "C:\arc\Q1.status". They are removed together
						// with the archive so that none belong to an earlier download.
						File.Delete(Path.ChangeExtension(archiveFileName, ".status"));
						File.Delete(Path.ChangeExtension(archiveFileName, ".log.html"));
					}
				}
			}

			try {
				// The modal progress form performs the download, and IsSuccessful decides whether
				// the path or null is returned.
				DownloadProgressForm form = new DownloadProgressForm(archive, archiveFileName);
				form.ShowDialog();
				return form.IsSuccessful ? archiveFileName : null;
			} catch (Exception ex) {
				s_logger.Error("Can't start archive download", ex);
				MessageBox.Show(this, "Unable to download archive. " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return null;
			}
		}
 
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer-generated layout, which also hooks up the double-click and selection handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ArchiveSelector));
			this.archiveList = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnMailboxes = new System.Windows.Forms.ColumnHeader();
			this.columnMessages = new System.Windows.Forms.ColumnHeader();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.archiveImageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// archiveList
			// 
			this.archiveList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.archiveList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						  this.columnName,
																						  this.columnMailboxes,
																						  this.columnMessages});
			this.archiveList.FullRowSelect = true;
			this.archiveList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.archiveList.HideSelection = false;
			this.archiveList.Location = new System.Drawing.Point(0, 0);
			this.archiveList.MultiSelect = false;
			this.archiveList.Name = "archiveList";
			this.archiveList.Size = new System.Drawing.Size(672, 208);
			this.archiveList.TabIndex = 15;
			this.archiveList.View = System.Windows.Forms.View.Details;
			this.archiveList.DoubleClick +=new EventHandler(ArchiveList_DoubleClick);
			this.archiveList.SelectedIndexChanged += new EventHandler(ArchiveList_SelectedIndexChanged);
			// 
			// columnName
			// 
			this.columnName.Text = "Name";
			this.columnName.Width = 495;
			// 
			// columnMailboxes
			// 
			this.columnMailboxes.Text = "Mailboxes";
			this.columnMailboxes.Width = 80;
			// 
			// columnMessages
			// 
			this.columnMessages.Text = "Messages";
			this.columnMessages.Width = 80;
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "tellera";
			this.openFileDialog.Title = "Select Recovery Archive";
			// 
			// archiveImageList
			// 
			this.archiveImageList.ImageSize = new System.Drawing.Size(19, 19);
			this.archiveImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("archiveImageList.ImageStream")));
			this.archiveImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ArchiveSelector
			// 
			this.Controls.Add(this.archiveList);
			this.Name = "ArchiveSelector";
			this.Size = new System.Drawing.Size(672, 208);
			this.ResumeLayout(false);
		}
	}
}
