/*
 * Builds the output file names for one replication batch from a base name and an optional
 * diagnostic base name. FormatAllFileNames fills a ReplicationFileNamePair with a data name and a
 * matching signal name, which is the data name plus the done suffix, for the compressed file and
 * the index file, plus journal variants for the main base. Each name comes from CreateFileName,
 * which inserts "-N" after the base when a file number is given. The two Create overloads differ
 * only in whether numbering is on.
 */
namespace TELLERA.Components.Replication
{
    public static class ReplicationFileNameBuilder
    {
        /// <summary>
        /// Sentinel for an unnumbered name; because it is uint.MaxValue, that one number can never
        /// appear in a file name.
        /// </summary>
        public const uint NoFileNumbering = uint.MaxValue;

        public static ReplicationFileNamePair Create(string baseFileName, string baseFileNameDiag)
        {
            return FormatAllFileNames(baseFileName, baseFileNameDiag, NoFileNumbering);
        }

        public static ReplicationFileNamePair Create(string baseFileName, string baseFileNameDiag, uint nFile)
        {
            return FormatAllFileNames(baseFileName, baseFileNameDiag, nFile);
        }

        /// <summary>
        /// A null or empty base leaves its whole group of names unset (null in the returned
        /// struct), so callers must supply a base for every name they later read.
        /// </summary>
        public static ReplicationFileNamePair FormatAllFileNames(string baseFileName, string baseFileNameDiag, uint nFile)
        {
            var fileNamesPair = new ReplicationFileNamePair();

            if (!string.IsNullOrEmpty(baseFileName))
            {
                fileNamesPair.CompressedFileName = CreateFileName(baseFileName, StoreDriverParameters.ZIP_FILE_NAME_SUFFIX, string.Empty, nFile);
                fileNamesPair.CompressedFileSignalName = CreateFileName(baseFileName, StoreDriverParameters.ZIP_FILE_NAME_SUFFIX, StoreDriverParameters.FILE_DONE_SUFFIX, nFile);
                fileNamesPair.IndexFileName = CreateFileName(baseFileName, StoreDriverParameters.INDEX_FILE_NAME_SUFFIX, string.Empty, nFile);
                fileNamesPair.IndexFileSignalName = CreateFileName(baseFileName, StoreDriverParameters.INDEX_FILE_NAME_SUFFIX, StoreDriverParameters.FILE_DONE_SUFFIX, nFile);

                fileNamesPair.JournalCompressedFileName = CreateFileName(baseFileName, StoreDriverParameters.JOURNAL_ZIP_FILE_NAME_SUFFIX, string.Empty, nFile);
                fileNamesPair.JournalCompressedFileSignalName = CreateFileName(baseFileName, StoreDriverParameters.JOURNAL_ZIP_FILE_NAME_SUFFIX, StoreDriverParameters.FILE_DONE_SUFFIX, nFile);
                fileNamesPair.JournalIndexFileName = CreateFileName(baseFileName, StoreDriverParameters.JOURNAL_INDEX_FILE_NAME_SUFFIX, string.Empty, nFile);
                fileNamesPair.JournalIndexFileSignalName = CreateFileName(baseFileName, StoreDriverParameters.JOURNAL_INDEX_FILE_NAME_SUFFIX, StoreDriverParameters.FILE_DONE_SUFFIX, nFile);
            }

            // Diagnostic names come only from baseFileNameDiag and have no journal counterparts.
            if (!string.IsNullOrEmpty(baseFileNameDiag))
            {
                fileNamesPair.CompressedFileDiagnosticName = CreateFileName(baseFileNameDiag, StoreDriverParameters.ZIP_FILE_NAME_SUFFIX, string.Empty, nFile);
                fileNamesPair.CompressedFileDiagnosticSignalName = CreateFileName(baseFileNameDiag, StoreDriverParameters.ZIP_FILE_NAME_SUFFIX, StoreDriverParameters.FILE_DONE_SUFFIX, nFile);
                fileNamesPair.IndexFileDiagnosticName = CreateFileName(baseFileNameDiag, StoreDriverParameters.INDEX_FILE_NAME_SUFFIX, string.Empty, nFile);
                fileNamesPair.IndexFileDiagnosticSignalName = CreateFileName(baseFileNameDiag, StoreDriverParameters.INDEX_FILE_NAME_SUFFIX, StoreDriverParameters.FILE_DONE_SUFFIX, nFile);
            }
            return fileNamesPair;
        }

        /// <summary>
        /// For base "out" and nFile 3 the result is "out-3" followed by extensionSuffix and then,
        /// if it is non-empty, extensionSignalSuffix; with NoFileNumbering it is "out" followed by
        /// the same suffixes.
        /// </summary>
        public static string CreateFileName(string baseFileName, string extensionSuffix, string extensionSignalSuffix, uint nFile)
        {
            //File Format should be:
            // nameOfFile.wrk.zip[Suffix], or 
            // nameOfFile-123.wrk.zip[suffix], where 123 is the the file number of multi-file sets after one reaches file-size limit
            var fileName = string.Empty;
            if (NoFileNumbering == nFile)
            {
                // A null or empty signal suffix yields the data file name, and any other value
                // yields the name of its signal file.
                if (string.IsNullOrEmpty(extensionSignalSuffix))
                    fileName = string.Format("{0}{1}", baseFileName, extensionSuffix);
                else
                    fileName = string.Format("{0}{1}{2}", baseFileName, extensionSuffix, extensionSignalSuffix);
            }
            else if (nFile >= 0)
                if (string.IsNullOrEmpty(extensionSignalSuffix))
                    fileName = string.Format("{0}-{1}{2}", baseFileName, nFile, extensionSuffix);
                else
                    fileName = string.Format("{0}-{1}{2}{3}", baseFileName, nFile, extensionSuffix, extensionSignalSuffix);
            return fileName;
        }
    }
}
