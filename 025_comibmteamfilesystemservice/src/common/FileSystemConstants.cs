using System;

namespace com.ibm.team.filesystem.common
{
    /// <summary>
    /// Constants of the file system client.
    /// </summary>
    public static class FileSystemConstants
    {
        /// <summary>
        /// Stands in place of a sandbox path when a daemon is wanted that is tied to no copy file
        /// area (sandbox). The angle brackets keep it from naming a folder.
        /// </summary>
        public const String NO_CFA = "<NO_CFA>";
    }
}
