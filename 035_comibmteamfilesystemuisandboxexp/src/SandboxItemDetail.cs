/*
 * Holds a path with file and link flags, set only by the constructor because the setters are
 * private.
 */
using System;

namespace com.ibm.team.filesystem.ui.sandboxexplorer
{
    public class SandboxItemDetail
    {
        public string FullPath { get; private set; }
        public bool IsFile { get; private set; }
        public bool IsLink { get; private set; }

        /// <summary>
        /// Stores the path unchecked, so null or empty passes through, and both flags can be true
        /// together.
        /// </summary>
        public SandboxItemDetail(String path, bool isFile, bool isLink)
        {
            FullPath = path;
            IsFile = isFile;
            IsLink = isLink;
        }
    }
}
