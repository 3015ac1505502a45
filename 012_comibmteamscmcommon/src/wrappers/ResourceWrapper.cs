using System;
using com.ibm.team.foundation.core.wrappers;
namespace com.ibm.team.scm.common.wrappers
{
    /// <summary>
    /// The ResourceWrapper is the base for creating a Folder or File Wrapper
    /// </summary>
    public abstract class ResourceWrapper : Wrapper
    {
        /// <summary>
        /// Gets the workspace id of the containing workspace
        /// </summary>
        public abstract String WorkspaceId
        {
            get;
        }

        /// <summary>
        /// Gets the owning component wrapper of the folder.
        /// </summary>
        public abstract ComponentWrapper ComponentWrapper
        {
            get;
        }

        /// <summary>
        /// Gets the relative path of the item. EG:
        /// The relative path of folder "folder1/folder2" is "folder1/folder2/" and the relative path for
        /// file "file1.txt" inside the same folder would be "folder1/folder2/file1.txt"
        /// </summary>
        public abstract String RelativePath
        {
            get;
        }
    }
}
