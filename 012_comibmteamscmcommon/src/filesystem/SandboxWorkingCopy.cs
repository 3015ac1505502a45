using System;
using System.IO;

namespace com.ibm.team.filesystem.common
{
    /// <summary>
    /// A sandbox (a local copy file area) as the views show it: its folder, named by its full path.
    /// </summary>
    public class SandboxWorkingCopy
    {
        public SandboxWorkingCopy(String path)
        {
            DisplayName = path;
        }

        /// <summary>
        /// The sandbox's full path.
        /// </summary>
        public String DisplayName { get; private set; }

        /// <summary>
        /// The name of the sandbox's folder.
        /// </summary>
        public String Name
        {
            get { return String.IsNullOrEmpty(DisplayName) ? DisplayName : Path.GetFileName(DisplayName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)); }
        }

        public override String ToString()
        {
            return DisplayName;
        }
    }
}
