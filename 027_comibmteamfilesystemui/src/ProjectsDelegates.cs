using System.Collections.Generic;

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// The solution's side of the pending changes view: the tool window hands these to its
    /// control, which calls them around the operations that change the files of projects.
    /// </summary>

    /// <summary>
    /// The OS paths of the loaded projects whose project file is one of the repository paths.
    /// </summary>
    public delegate IList<string> FilterProjectsDelegate(IList<string> fileList);

    public delegate void UnloadProjectsDelegate(IList<string> projectFileList);

    public delegate void ReloadProjectsDelegate(IList<string> projectFileList);

    /// <summary>
    /// Adds the loaded projects of the files to source control.
    /// </summary>
    public delegate void ShareProjectsDelegate(IList<string> fileList);
}
