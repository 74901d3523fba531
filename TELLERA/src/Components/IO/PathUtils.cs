using System.Text;

namespace TELLERA.Components.IO
{
    /// <summary>
    /// Path helpers.
    /// </summary>
    public static class PathUtils
    {
        private const string InvalidFileNameChars = "\"<>|:*?\\/";

        /// <summary>
        /// Replaces each character that a Windows file name cannot hold with '_', on every platform.
        /// </summary>
        public static string FilterFileName(string name)
        {
            StringBuilder result = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                result.Append(c < ' ' || InvalidFileNameChars.IndexOf(c) >= 0 ? '_' : c);
            }
            return result.ToString();
        }
    }
}
