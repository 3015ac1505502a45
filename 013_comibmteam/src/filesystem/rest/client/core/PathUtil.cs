using System;
using System.IO;
using System.Linq;
using com.ibm.team.filesystem.rest.client.core;

namespace com.ibm.team.foundation.dtos
{
    /// <summary>
    /// Conversions between the paths the file system services send (segment lists, repository
    /// paths separated by '/') and local file paths.
    /// </summary>
    public static class PathUtil
    {
        private static readonly char[] Separators = { '/', '\\' };

        /// <summary>
        /// The segments of the path joined with the local separator; null for no path.
        /// </summary>
        public static String GetResourcePath(PathDTO path)
        {
            if (path == null || path.Segments == null)
            {
                return null;
            }
            return String.Join(Path.DirectorySeparatorChar.ToString(), path.Segments.Where(s => !String.IsNullOrEmpty(s)).ToArray());
        }

        /// <summary>
        /// True for a rooted local path without characters that paths may not hold.
        /// </summary>
        public static bool IsValidAbsolutePath(String path)
        {
            if (String.IsNullOrEmpty(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            return Path.IsPathRooted(path);
        }

        /// <summary>
        /// The last segment of a repository path such as "/folder/file.txt".
        /// </summary>
        public static String GetFileNameFromWorkspacePath(String path)
        {
            return GetFileNameFromPath(path);
        }

        /// <summary>
        /// The last name of a path, whichever separator it uses; a trailing separator is ignored.
        /// </summary>
        public static String GetFileNameFromPath(String path)
        {
            if (path == null)
            {
                return null;
            }
            String trimmed = path.TrimEnd(Separators);
            return trimmed.Substring(trimmed.LastIndexOfAny(Separators) + 1);
        }

        /// <summary>
        /// A new, empty folder under the temporary folder.
        /// </summary>
        public static String GetTemporaryDirectory()
        {
            String directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(directory);
            return directory;
        }
    }
}
