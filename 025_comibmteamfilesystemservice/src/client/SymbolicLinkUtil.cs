using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace com.ibm.team.filesystem.client
{
    /// <summary>
    /// Symbolic links of the file system: whether a path is one, and a path with the links in it
    /// resolved.
    /// </summary>
    public static class SymbolicLinkUtil
    {
        public static bool IsPathSymlink(String path)
        {
            return (File.Exists(path) || Directory.Exists(path)) && (File.GetAttributes(path) & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint;
        }

        /// <summary>
        /// The path with the symbolic links of its folders and of itself resolved, when one of them
        /// is a link below the copy file area; else the full path as it is.
        /// </summary>
        public static String GetCanonicalPath(String path, String copyFileArea)
        {
            String full = Path.GetFullPath(path);
            String root = Path.GetFullPath(copyFileArea).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            for (String p = full; p != null && p.Length > root.Length && p.StartsWith(root, StringComparison.OrdinalIgnoreCase); p = Path.GetDirectoryName(p))
            {
                if (IsPathSymlink(p))
                {
                    return GetFinalPath(full) ?? full;
                }
            }
            return full;
        }

        private const uint FILE_READ_ATTRIBUTES = 0x80;
        private const uint FILE_SHARE_ALL = 0x7;
        private const uint OPEN_EXISTING = 3;
        private const uint FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(String name, uint access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint GetFinalPathNameByHandle(SafeFileHandle handle, [Out] char[] path, uint length, uint flags);

        /// <summary>
        /// The path the system opens for the path, links resolved; null when it cannot be opened.
        /// </summary>
        private static String GetFinalPath(String path)
        {
            using (SafeFileHandle handle = CreateFile(path, FILE_READ_ATTRIBUTES, FILE_SHARE_ALL, IntPtr.Zero, OPEN_EXISTING, FILE_FLAG_BACKUP_SEMANTICS, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                {
                    return null;
                }
                char[] buffer = new char[32768];
                uint length = GetFinalPathNameByHandle(handle, buffer, (uint)buffer.Length, 0);
                if (length == 0 || length >= buffer.Length)
                {
                    return null;
                }
                String result = new String(buffer, 0, (int)length);
                return result.StartsWith(@"\\?\UNC\") ? @"\\" + result.Substring(8) : result.StartsWith(@"\\?\") ? result.Substring(4) : result;
            }
        }
    }
}
