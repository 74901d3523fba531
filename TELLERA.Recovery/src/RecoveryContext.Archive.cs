using System;
using System.IO;
using TELLERA.Recovery.Archive;

namespace TELLERA.Recovery
{
    /// <summary>
    /// The archive the wizard opened: its directory (the index of its mailboxes) and, for a
    /// Datacenter archive, its content (the users' archives).
    /// </summary>
    public partial class RecoveryContext
    {
        public RecoveryArchiveDirectory ArchiveDirectory { get; private set; }

        /// <summary>The opened archive's content, which the import reads the users' archives from.</summary>
        public IArchiveImage ArchiveImage { get; set; }

        /// <summary>
        /// Opens an archive's index file (downloaded or local) into a new archive directory kept in
        /// workDir; the one open before is closed. On failure the message says why.
        /// </summary>
        public bool OpenArchiveFile(string archiveFileName, string contentUrl, string workDir, out string message)
        {
            try
            {
                RecoveryArchiveDirectory directory = new RecoveryArchiveDirectory();
                directory.Open(archiveFileName, workDir, null);
                if (ArchiveDirectory != null)
                {
                    ArchiveDirectory.Close();
                }
                ArchiveDirectory = directory;
                // The session's report page lies beside the archive, as <name>.log.html.
                Session.RecoveryLog.LogFileName = Path.ChangeExtension(archiveFileName, ".log.html");
                Session.RecoveryLog.RecoveryArchiveName = archiveFileName;
                if (contentUrl != null)
                {
                    ArchiveImage = directory.Format == ArchiveFormat.RECOVERY_ARCHIVE_25
                        ? (IArchiveImage) new RemoteArchiveImage25(contentUrl, workDir)
                        : new RemoteArchiveImage60(contentUrl, workDir);
                }
                message = null;
                return true;
            }
            catch (Exception ex)
            {
                message = "Unable to open recovery archive " + archiveFileName + ": " + ex.Message;
                return false;
            }
        }
    }
}
