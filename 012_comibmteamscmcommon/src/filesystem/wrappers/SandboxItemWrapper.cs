using System;
using System.IO;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.common.wrappers
{
    /// <summary>
    /// A file or folder of a sandbox as the views hand it on: its file system entry, and what the
    /// daemon told of it (shared, ignored, locked, its repository and item id).
    /// </summary>
    public class SandboxItemWrapper
    {
        public SandboxItemWrapper(FileSystemInfo handle)
        {
            Handle = handle;
        }

        public FileSystemInfo Handle { get; private set; }

        public bool IsFile
        {
            get { return Handle is FileInfo; }
        }

        public bool IsFolder
        {
            get { return Handle is DirectoryInfo; }
        }

        public bool IsShared { get; set; }

        public bool IsIgnored { get; set; }

        public bool IsLocked { get; set; }

        /// <summary>
        /// The repository of the share that holds the item; null when it is not shared.
        /// </summary>
        public ITeamRepository Repository { get; set; }

        /// <summary>
        /// The item id of the shared file or folder.
        /// </summary>
        public String FileId { get; set; }

        /// <summary>
        /// True when the entry is a symbolic link (a reparse point).
        /// </summary>
        public bool IsSymLink
        {
            get { return Handle.Exists && (Handle.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint; }
        }
    }
}
