using System.IO;
using System.Linq;

namespace TELLERA.EWS.Common
{
    /// <summary>
    /// File name helpers for the files the EWS exports write.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>Replaces each character that a file name cannot hold with '_'.</summary>
        public static string SanitizeFileName(string fileName)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(fileName.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
