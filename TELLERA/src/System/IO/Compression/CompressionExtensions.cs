/*
 * Extension helpers for zip archives. They classify entries as directories or files by a trailing
 * slash in the full name, and find an entry by name without regard to case.
 */
using System.Linq;

namespace System.IO.Compression
{
    public static class CompressionExtensions
    {
        public static bool IsDirectory(this ZipArchiveEntry entry)
        {
            if (entry == null) { throw new ArgumentNullException("entry", "The zip file object must not be null"); }
            // For example, "docs/" counts as a directory and "docs/a.txt" as a file.
            return entry.FullName.EndsWith("/", StringComparison.CurrentCulture);
        }

        public static bool IsFile(this ZipArchiveEntry entry)
        {
            if (entry == null) { throw new ArgumentNullException("entry", "The zip file object must not be null"); }
            return !entry.IsDirectory();
        }

        public static ZipArchiveEntry GetFirstEntry(this ZipArchive archive, string entryName)
        {
            // Returns the first match in archive order, or null when none matches. The archive
            // itself is not null-checked.
            return archive.Entries.FirstOrDefault<ZipArchiveEntry>(ent => string.Compare(ent.FullName, entryName, StringComparison.CurrentCultureIgnoreCase) == 0);
        }
    }
}
