using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// <code>IScmFunctions</code> provides commonly used helper methods.</summary>
    public interface IScmFunctions
    {
        /// <summary>
        /// Return a list of loaded projects that implements
        /// the <code>IVsSccProject2</code> interface. This includes
        /// projects that are in the source control repository and those not
        /// in the repository.
        /// </summary>
        /// <returns>The list of loaded projects.</returns>
        IList<IVsSccProject2> GetLoadedControllableProjects();

        /// <summary>
        /// Get the filenames located under a node.  This should only
        /// be used on nodes in a project that is up for source control.
        /// </summary>
        /// <param name="hier">The hierarchy to which the node belongs.</param>
        /// <param name="itemid">The item id of the starting node.</param>
        /// <returns>The filenames of the nodes.</returns>
        IList<string> GetNodeFiles(IVsHierarchy hier, uint itemid);

        /// <summary>
        /// Return the solution name (e.g. c:\temp\testsolution.sln
        /// if the solution is open, null if the solution is not open.
        /// </summary>
        /// <returns>The current solution file name; null if none is open.</returns>
        string GetSolutionFileName();

        /// <summary>
        /// Return the name of the directory containing the solution.
        /// </summary>
        /// <returns>The solution directory name.</returns>
        string GetSolutionDirectory();

        /// <summary>
        /// Return the project name for the project (e.g. if project
        /// is at c:\temp\myproj\myproj.csproj then this method
        /// would return c:\temp\myproj\myproj.csproj).  If the project
        /// does not have a name, a name is generated based on the
        /// project file name.  This method performs a file exists check.
        /// </summary>
        /// <param name="pscp2Project">The project to query.</param>
        /// <param name="checkExists">Whether to check that the project file exists.</param>
        /// <returns>The path to the project file.</returns>
        string GetProjectFileName(IVsSccProject2 pscp2Project, bool checkExists);

        /// <summary>
        /// Return the project name for the project (e.g. if project
        /// is at c:\temp\myproj\myproj.csproj then this method
        /// would return c:\temp\myproj\myproj.csproj).  If the project
        /// does not have a name, a name is generated based on the
        /// project file name.  This method performs a file exists check.
        /// </summary>
        /// <param name="pscp2Project">The project to query.</param>
        /// <returns>The path to the project file.</returns>
        string GetProjectFileName(IVsSccProject2 pscp2Project);

        /// <summary>
        /// Return the project name for the project (e.g. if project
        /// is at c:\temp\myproj\myproj.csproj then this method
        /// would return c:\temp\myproj\myproj.csproj).  If the project
        /// does not have a name, a name is generated based on the
        /// project file name.
        /// </summary>
        /// <param name="hierProject">The project to query.</param>
        /// <param name="checkExists">Whether to check that the project file exists.</param>
        /// <returns>The path to the project file.</returns>
        string GetProjectFileName(IVsHierarchy hierProject, bool checkExists);

        /// <summary>
        /// Return the project name for the project (e.g. if project
        /// is at c:\temp\myproj\myproj.csproj then this method
        /// would return c:\temp\myproj\myproj.csproj).  If the project
        /// does not have a name, a name is generated based on the
        /// project file name or project guid, or simply "(none)" if no better
        /// name can be deduced.  This method performs a file exists check.
        /// </summary>
        /// <param name="hierProject">The project to query.</param>
        /// <returns>The path to the project file.</returns>        
        string GetProjectFileName(IVsHierarchy hierProject);

        /// <summary>
        /// Given an <code>IVsSccProject2</code> object which represents
        /// a project, return a list of filenames for each source file
        /// in the project.
        /// </summary>
        /// <param name="pscp2Project">The project to query.</param>
        /// <returns>The list of source files.</returns>
        IList<string> GetProjectFiles(IVsSccProject2 pscp2Project);

        /// <summary>
        /// Return the list of files in the given project
        /// as an array of <code>CALPath objects</code>.  The startItemId
        /// specifies at which node to start getting the list of files.
        /// Passing VSITEMID_ROOT means to get all files in the project.
        /// Passing a value of a sub-item within the project means
        /// to retrieve an array only containing the files under that
        /// particular sub-item.
        /// </summary>
        /// <param name="project">The project to query.</param>
        /// <param name="startItemId">The item id at which to start the recursive
        /// search for files.  VSITEMID_ROOT should be used to start at the root node
        /// of the project.</param>
        /// <returns>The list of filename strings.</returns>
        IList<string> GetProjectFiles(IVsSccProject2 project, uint startItemId);

        /// <summary>
        /// Indicates whether or not we're in stand-alone (commandline)
        /// mode.
        /// </summary>
        /// <returns>True if we're running standalong; false otherwise.</returns>
        bool InCommandLineMode();

        /// <summary>
        /// Return whether or not this is a solution folder project.
        /// </summary>
        /// <param name="pHier">The project to check.</param>
        /// <returns>True if this is a solution folder project; false otherwise.</returns>
        bool IsSolutionFolderProject(IVsHierarchy pHier);

        /// <summary>
        /// Returns an enumeration of Hashtable objects containing
        /// each solution folder in the solution.
        /// </summary>
        /// <returns>The solution folders in the solution.</returns>
        Hashtable GetSolutionFoldersEnum();

        /// <summary>
        /// Returns the application options.
        /// </summary>
        /// <returns>The source control options.</returns>
        ISccProviderOptions GetSccProviderOptions();

        /// <summary>
        /// Returns the checkin options from the solution options (note:
        /// this is not how Visual SourceSafe works).
        /// </summary>
        /// <returns>The checkin options.</returns>
        ICheckinOptions GetCheckinOptions();

        /// <summary>
        /// Returns the "External Compare" options.
        /// </summary>
        /// <returns>The external compare options.</returns>
        IExternalCompareOptions GetExternalCompareOptions();

        /// <summary>
        /// Add a solution (and optionally project) to source control.
        /// </summary>
        /// <param name="hierarchyMap">Map of hierarchies => their projects => link file checkinoptions -> local project that are solutions.</param>
        void AddProjectsToSourceControl(Hashtable hierarchyMap);

        /// <summary>
        /// Return a list of project hierarchies which contain the file.
        /// This method ensures that the project is actually controlled
        /// by this source control plug-in.
        /// </summary>
        /// <param name="resource">The file to check.</param>
        /// <returns>The project hierarchies.</returns>
        IList<IVsHierarchy> GetControlledProjectsContainingFile(string resource);

        /// <summary>
        /// Return a list of project infos which contain the file.
        /// This method ensures that the project is actually controlled
        /// by this source control plug-in.
        /// </summary>
        /// <param name="resource">The file to check.</param>
        /// <returns>The project infos.</returns>
        IList<VSITEMSELECTION> GetControlledProjectsInfoContainingFile(string resource);
    }
}
