/*
 * A Windows Forms list view that shows the mailboxes of the application's archive directory as
 * rows of user, server and status. PopulateUserList walks the directory's mailboxes, passes each
 * through FilterMailbox, turns matches into rows with CreateMailboxItem, stops at MAX_USERS rows
 * and may append the dropbox mailbox. Clicking a column header changes the shared column sorter
 * and re-sorts. Messages about the list go out through StatusChanged. StatusType and
 * IncludeDropbox are read during population, so they take effect on the next PopulateUserList
 * call.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TELLERA.Recovery.Archive;
using TELLERA.Recovery.UI.Util;

namespace TELLERA.Recovery.UI
{

    /// <summary>
    /// Summary description for UserListView.
    /// </summary>
    public class UserListControl : System.Windows.Forms.ListView
    {
        #region Private fields

        /// <summary>
        /// When FilterMailbox gets exactly this string as the server filter, it skips the server
        /// test.
        /// </summary>
        public const string ALL_SERVERS = "All Servers";

        #region Column Headers

        private System.Windows.Forms.ColumnHeader m_userNameColumn;
        /// <summary>
        /// Despite its field name, this column is titled "Server" and holds each mailbox's
        /// ServerDisplayName.
        /// </summary>
        private System.Windows.Forms.ColumnHeader m_emailColumn;
        private System.Windows.Forms.ColumnHeader m_statusColumn;

        #endregion

        /// <summary>
        /// One sorter instance is kept for the control's lifetime, so the chosen column and
        /// direction carry over when the list is repopulated.
        /// </summary>
        private ListViewColumnSorter m_columnSorter = new ListViewColumnSorter();

        bool m_includeDropbox;

        private UserStatusType m_statusType = UserStatusType.Brief;

        /// <summary>
        /// Caps the rows added from the mailbox loop; the dropbox row is only added while under the
        /// cap, so the list never exceeds this count.
        /// </summary>
        private const int MAX_USERS = 300;

        #endregion

        #region Constructors

        public UserListControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        #region Component Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// </summary>
        private void InitializeComponent()
        {
            m_userNameColumn = new System.Windows.Forms.ColumnHeader();
            m_emailColumn = new System.Windows.Forms.ColumnHeader();
            m_statusColumn = new System.Windows.Forms.ColumnHeader();
            //
            // m_userListView
            //
            this.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            m_userNameColumn,
            m_emailColumn,
            m_statusColumn});
            this.View = System.Windows.Forms.View.Details;
            this.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.UserListView_ColumnClick);
            //
            // m_userNameColumn
            //
            m_userNameColumn.Text = "User";
            m_userNameColumn.Width = 120;
            //
            // m_emailColumn
            //
            m_emailColumn.Text = "Server";
            m_emailColumn.Width = 100;
            //
            // m_statusColumn
            //
            m_statusColumn.Text = "Status";

        }
        #endregion

        #region Event handlers

        private void UserListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            this.BeginUpdate();

            // Relies on PopulateUserList having assigned m_columnSorter as the item sorter.
            ListViewColumnSorter sorter = (ListViewColumnSorter)ListViewItemSorter;

            // Determine if clicked column is already the column that is being sorted.
            if (sorter.Column == e.Column)
            {
                // Reverse the current sort direction for this column.
                sorter.InvertSortOrder();
            }
            else
            {
                // Set the column number that is to be sorted.
                sorter.Column = e.Column;
            }

            // Perform the sort with these new sort options.
            this.Sort();

            this.EndUpdate();
        }
        #endregion

        #endregion

        #region Properties

        private RecoveryArchiveDirectory ArchiveDirectory
        {
            get { return RecoveryApplication.Context.ArchiveDirectory; }
        }

        public UserStatusType StatusType
        {
            get { return m_statusType; }
            set { m_statusType = value; }
        }

        public bool IncludeDropbox
        {
            get { return m_includeDropbox; }
            set { m_includeDropbox = value; }
        }

        #endregion

        #region Display update 

        /// <summary>
        /// Indexed by the integer value of ImportStatus, so the entry order must follow that enum's
        /// order.
        /// </summary>
        static readonly string[] s_statusNames = new string[] {
            "Ready", 
            "Imported", 
            "Imported with errors", 
            "Failed", 
            "Data not available"
        };

        /// <summary>
        /// In DontHaveMailAccount mode only mailboxes without a user account pass, and the server
        /// filter is not applied. In other modes HaveMailToImport also requires Status.CanImport,
        /// and the server filter applies unless it is ALL_SERVERS.
        /// </summary>
        bool FilterMailbox(MailboxDesc mailbox, string searchCriteria, string serverFilter, UserListFilterMode userFilterMode)
        {
            if (userFilterMode == UserListFilterMode.DontHaveMailAccount)
            {
                if (mailbox.HasUserAccount)
                    return false;
            }
            else
            {
                if (userFilterMode == UserListFilterMode.HaveMailToImport)
                {
                    if (!mailbox.Status.CanImport)
                        return false;
                }
                if (serverFilter != ALL_SERVERS)
                {
                    if (mailbox.ServerDisplayName != serverFilter)
                        return false;
                }
            }

            // A null searchCriteria skips this test; otherwise it must already be upper-cased,
            // e.g. "SMITH" is found at index 5 in "JOHN SMITH".
            if (searchCriteria != null && mailbox.DisplayName.ToUpper().IndexOf(searchCriteria) < 0)
                return false;

            return true;
        }

        private ListViewItem CreateMailboxItem(MailboxDesc mailbox)
        {
            string statusText;
            // Brief mode always uses the fixed name; detailed mode prefers StatusText and falls
            // back to the fixed name when it is null or empty.
            if (m_statusType == UserStatusType.Brief)
            {
                statusText = s_statusNames[(int)mailbox.Status.ImportStatus];
            }
            else
            {
                statusText = mailbox.Status.StatusText;

                if (string.IsNullOrEmpty(statusText))
                {
                    statusText = s_statusNames[(int)mailbox.Status.ImportStatus];
                }

                // Allow for status text to be displayed
                m_statusColumn.Width = 200;
            }

            ListViewItem item = new ListViewItem(new string[] {
                mailbox.DisplayName,
                mailbox.ServerDisplayName,
                statusText
            });
            // Tag keeps the source MailboxDesc with its row.
            item.Tag = mailbox;
            // Makes the ForeColor set below apply to all three columns of the row.
            item.UseItemStyleForSubItems = true;

            // Statuses not listed keep the list's default text colour.
            switch (mailbox.Status.ImportStatus)
            {
                case ImportStatus.ImportCompletedWithErrors:
                case ImportStatus.ImportFailed:
                case ImportStatus.SourceMailboxMissing:
                    item.ForeColor = Color.DarkRed;
                    break;

                case ImportStatus.ImportCompleted:
                    item.ForeColor = Color.FromArgb(51, 51, 51);
                    break;
            }

            return item;
        }

        public void PopulateUserList(string searchCriteria, string serverFilter, UserListFilterMode userFilterMode)
        {
            // Null or empty search text becomes null so FilterMailbox skips the name test;
            // otherwise it is upper-cased here once instead of for every mailbox.
            bool hasCriteria = searchCriteria != null && searchCriteria.Length > 0;

            if (hasCriteria)
            {
                searchCriteria = searchCriteria.ToUpper();
            }
            else
            {
                searchCriteria = null;
            }

            BeginUpdate();
            // With no sorter, items are not sorted on each Add; reassigning m_columnSorter at the
            // end sorts the whole list once.
            ListViewItemSorter = null;
            Items.Clear();

            if (StatusChanged != null)
            {
                // Clears any earlier message, such as a previous truncation notice.
                StatusChanged("");
            }

            int count = 0;
            foreach (MailboxDesc mailbox in ArchiveDirectory.Mailboxes.Values)
            {
                if (FilterMailbox(mailbox, searchCriteria, serverFilter, userFilterMode))
                {
                    // The check runs before adding the next match, so the message only appears
                    // when more than MAX_USERS mailboxes match; exactly 300 matches give no
                    // message.
                    if (count == MAX_USERS)
                    {
                        if (StatusChanged != null)
                        {
                            StatusChanged("Showing first " + MAX_USERS + " users only, use Search to locate specific users.");
                        }
                        break;
                    }
                    Items.Add(CreateMailboxItem(mailbox));
                    ++count;
                }
            }

            // The dropbox goes through the same filter and is only added while the list is still
            // below the cap.
            if (count < MAX_USERS && m_includeDropbox && ArchiveDirectory.Dropbox != null && FilterMailbox(ArchiveDirectory.Dropbox, searchCriteria, serverFilter, userFilterMode))
            {
                Items.Add(CreateMailboxItem(ArchiveDirectory.Dropbox));
            }

            ListViewItemSorter = m_columnSorter;
            EndUpdate();
        }

        #endregion

        #region StatusChanged

        /// <summary>
        /// Raised with an empty string at the start of each population and with a notice when the
        /// list is truncated.
        /// </summary>
        public event UserListStatusChange StatusChanged;

        #endregion
    }
}
