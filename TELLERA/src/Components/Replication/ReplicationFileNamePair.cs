/*
 * Carries the candidate names for one batch and picks the set to use through the Final properties:
 * journal names when UseJournalReportFileName is set, otherwise diagnostic names once
 * SetFileNameAsDiagnostic has been called, otherwise the regular names.
 */
namespace TELLERA.Components.Replication
{
    /// <summary>
    /// As a struct it is copied on assignment, so setting a flag on a copy, such as a value read
    /// from a property, leaves the original unchanged.
    /// </summary>
    public struct ReplicationFileNamePair
    {
        public bool UseJournalReportFileName { get; set; }
        public string JournalCompressedFileName { get; set; }
        public string JournalCompressedFileSignalName { get; set; }
        public string JournalIndexFileName { get; set; }
        public string JournalIndexFileSignalName { get; set; }
        /// <summary>
        /// The private setter means only SetFileNameAsDiagnostic can turn this on, and nothing in
        /// the struct turns it off again.
        /// </summary>
        public bool UseDiagnosticFileName { get; private set; }
        public string IndexFileName { get; set; }
        public string IndexFileSignalName { get; set; }
        public string CompressedFileName { get; set; }
        public string CompressedFileSignalName { get; set; }
        public string IndexFileDiagnosticName { get; set; }
        public string IndexFileDiagnosticSignalName { get; set; }
        public string CompressedFileDiagnosticName { get; set; }
        public string CompressedFileDiagnosticSignalName { get; set; }

        public string FinalIndexFileName
        {
            get
            {
                // The journal flag takes priority, so with both flags set the diagnostic names are
                // ignored; the chosen name is null if its base name was empty when the pair was
                // built.
                if (UseJournalReportFileName) return JournalIndexFileName;
                return !UseDiagnosticFileName ? IndexFileName : IndexFileDiagnosticName;
            }
        }

        public string FinalIndexFileSignalName
        {
            get
            {
                if (UseJournalReportFileName) return JournalIndexFileSignalName;
                return !UseDiagnosticFileName ? IndexFileSignalName : IndexFileDiagnosticSignalName;
            }
        }

        public string FinalCompressedFileName
        {
            get
            {
                if (UseJournalReportFileName) return JournalCompressedFileName;
                return !UseDiagnosticFileName ? CompressedFileName : CompressedFileDiagnosticName;
            }
        }

        public string FinalCompressedFileSignalName
        {
            get
            {
                if (UseJournalReportFileName) return JournalCompressedFileSignalName;
                return !UseDiagnosticFileName ? CompressedFileSignalName : CompressedFileDiagnosticSignalName;
            }
        }

        public void SetFileNameAsDiagnostic()
        {
            UseDiagnosticFileName = true;
        }
    }
}
