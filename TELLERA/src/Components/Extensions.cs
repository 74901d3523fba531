using System.IO;

namespace TELLERA.Components
{
    /// <summary>
    /// File helpers.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Replaces every occurrence of a text in a file, rewriting the file in place.
        /// </summary>
        public static void ReplaceTextInFile(FileInfo file, string oldText, string newText)
        {
            string content = File.ReadAllText(file.FullName);
            File.WriteAllText(file.FullName, content.Replace(oldText, newText));
        }
    }
}
