/*
 * Thin wrappers over System.IO.File that read, overwrite or append whole text files in one call
 * each, with no error handling of their own.
 */
using System.IO;

namespace DRARITEC
{
    /// <summary>
    /// Whole-file text helpers (UTF-8).
    /// </summary>
    public static class FileManager
    {
        public static bool GetFileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Writing an empty string empties any file already at the path.
        /// </summary>
        public static void CreateFile(string path)
        {
            File.WriteAllText(path, string.Empty);
        }

        public static string GetFileContents(string path)
        {
            return File.ReadAllText(path);
        }

        public static void SetFileContents(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        public static void AppendFileContents(string path, string contents)
        {
            File.AppendAllText(path, contents);
        }
    }
}
