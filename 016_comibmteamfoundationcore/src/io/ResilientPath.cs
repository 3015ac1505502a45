using System;
using System.Collections;
using System.IO;
using System.Text;

namespace com.ibm.team.foundation.core.io
{
    /// <summary>
    /// Path operations that take a path as the user or a server spells it: either separator, doubled
    /// separators and a trailing separator are all read as the one path they mean, and paths compare
    /// as the file system compares them (ignoring case on Windows).
    /// Repository paths are separated by '/'.
    /// </summary>
    public static class ResilientPath
    {
        private const char RepositorySeparator = '/';

        private static readonly StringComparison comparison =
            Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        /// <summary>
        /// The path in its plain form: platform separators, no doubled separator (a leading UNC pair
        /// stays), no trailing separator except on a root. Null when the path has characters no path
        /// may hold; null or empty stay as they are.
        /// </summary>
        public static String GetResilientPath(String path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return path;
            }
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return null;
            }
            char separator = Path.DirectorySeparatorChar;
            string unified = path.Replace('\\', separator).Replace('/', separator);
            StringBuilder result = new StringBuilder(unified.Length);
            for (int i = 0; i < unified.Length; i++)
            {
                bool uncStart = i == 1 && separator == '\\';
                if (unified[i] != separator || i == 0 || uncStart || unified[i - 1] != separator)
                {
                    result.Append(unified[i]);
                }
            }
            string plain = result.ToString();
            while (plain.Length > 1 && plain[plain.Length - 1] == separator && !IsRoot(plain))
            {
                plain = plain.Substring(0, plain.Length - 1);
            }
            return plain;
        }

        /// <summary>
        /// The second path below the first. A separator that starts the second path does not make it
        /// a root: it is still joined below the first.
        /// </summary>
        public static String Combine(String path1, String path2)
        {
            string first = GetResilientPath(path1);
            string second = GetResilientPath(path2);
            if (String.IsNullOrEmpty(first))
            {
                return second;
            }
            if (String.IsNullOrEmpty(second))
            {
                return first;
            }
            return GetResilientPath(first + Path.DirectorySeparatorChar + second.TrimStart(Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// A name (or relative repository path) below a repository folder, joined with '/'.
        /// </summary>
        public static String CombineRepositoryPath(String parent, String name)
        {
            if (String.IsNullOrEmpty(parent))
            {
                return name;
            }
            return parent.TrimEnd(RepositorySeparator) + RepositorySeparator + (name ?? String.Empty).TrimStart(RepositorySeparator);
        }

        /// <summary>
        /// True when both name the same path; two nulls are equal.
        /// </summary>
        public static bool Equals(String path1, String path2)
        {
            return Equals(path1, path2, comparison == StringComparison.OrdinalIgnoreCase);
        }

        private static bool Equals(String path1, String path2, bool ignoreCase)
        {
            if (path1 == null || path2 == null)
            {
                return path1 == path2;
            }
            return String.Equals(GetResilientPath(path1), GetResilientPath(path2),
                                 ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// True when one of the paths of the list names the same path.
        /// </summary>
        public static bool Contains(IEnumerable paths, String path)
        {
            return Contains(paths, path, comparison == StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when one of the paths of the list names the same path, letter case aside when
        /// <paramref name="ignoreCase"/> is set.
        /// </summary>
        public static bool Contains(IEnumerable paths, String path, bool ignoreCase)
        {
            if (paths == null)
            {
                return false;
            }
            foreach (object candidate in paths)
            {
                if (candidate != null && Equals(candidate.ToString(), path, ignoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the child path lies below the parent path (not when they are the same).
        /// </summary>
        public static bool IsChildOf(String child, String parent)
        {
            string c = GetResilientPath(child);
            string p = GetResilientPath(parent);
            if (String.IsNullOrEmpty(c) || String.IsNullOrEmpty(p) || c.Length <= p.Length)
            {
                return false;
            }
            if (p[p.Length - 1] != Path.DirectorySeparatorChar)
            {
                p += Path.DirectorySeparatorChar;
            }
            return c.StartsWith(p, comparison);
        }

        /// <summary>
        /// True when the path is the other path or lies below it.
        /// </summary>
        public static bool IsSameOrChildOf(String path, String parent)
        {
            return Equals(path, parent) || IsChildOf(path, parent);
        }

        /// <summary>
        /// The path relative to the base path, without a leading separator; empty for the base path
        /// itself, and the path unchanged when it does not lie below the base path.
        /// </summary>
        public static String GetRelativePath(String path, String basePath)
        {
            if (Equals(path, basePath))
            {
                return String.Empty;
            }
            string plain = GetResilientPath(path);
            if (!IsChildOf(plain, basePath))
            {
                return plain;
            }
            return plain.Substring(GetResilientPath(basePath).Length).TrimStart(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The folder that holds the path; null for a root (or a null path), empty for a single name.
        /// </summary>
        public static String GetDirectoryName(String path)
        {
            string plain = GetResilientPath(path);
            return String.IsNullOrEmpty(plain) ? null : Path.GetDirectoryName(plain);
        }

        /// <summary>
        /// The last name of the path, also when the path ends in a separator.
        /// </summary>
        public static String GetFileName(String path)
        {
            string plain = GetResilientPath(path);
            return plain == null ? null : Path.GetFileName(plain);
        }

        public static bool Exists(String path)
        {
            string plain = GetResilientPath(path);
            return !String.IsNullOrEmpty(plain) && (File.Exists(plain) || Directory.Exists(plain));
        }

        public static bool IsDirectory(String path)
        {
            string plain = GetResilientPath(path);
            return !String.IsNullOrEmpty(plain) && Directory.Exists(plain);
        }

        /// <summary>
        /// True for the root of a drive, a share or the file system (C:\, \\server\share, /).
        /// </summary>
        public static bool IsDirectoryRoot(String path)
        {
            string plain = GetResilientPath(path);
            return !String.IsNullOrEmpty(plain) && IsRoot(plain);
        }

        /// <summary>
        /// True for a full path of a file: rooted, with a name that a file may have.
        /// </summary>
        public static bool ValidateFilePath(String path)
        {
            string name = ValidateDirectoryPath(path) ? GetFileName(path) : null;
            return !String.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// True for a full path of a folder: one that names its drive, share or file system root
        /// (not C:folder nor \folder), with no character that a path may not hold.
        /// </summary>
        public static bool ValidateDirectoryPath(String path)
        {
            string plain = GetResilientPath(path);
            string root = String.IsNullOrEmpty(plain) ? null : Path.GetPathRoot(plain);
            return !String.IsNullOrEmpty(root) && (Path.DirectorySeparatorChar != '\\' || root.Length >= 3);
        }

        /// <summary>
        /// True for a repository path: not empty, and each of its '/'-separated names one that a
        /// file or folder may have.
        /// </summary>
        public static bool ValidateRepositoryPath(String path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return false;
            }
            foreach (string name in path.Split(RepositorySeparator))
            {
                if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    return false;
                }
            }
            return path.Trim(RepositorySeparator).Length > 0;
        }

        private static bool IsRoot(String plainPath)
        {
            return String.Equals(Path.GetPathRoot(plainPath), plainPath, comparison);
        }
    }
}
