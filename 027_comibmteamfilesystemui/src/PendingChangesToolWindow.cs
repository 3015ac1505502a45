/*
 * Hosts the WPF pending-changes control inside a Visual Studio tool window and gives it callbacks
 * that act on solution projects. The ElementHost and control are created together the first time
 * the shell reads Window, and the control receives delegates for filtering, unloading, reloading
 * and sharing projects, plus access to the package's IScmFunctions. Repository paths from the
 * control are turned into OS paths through the filesystem client and matched against the loaded
 * controllable projects. Those matches feed the unload, reload or add-to-source-control actions.
 * The window caption follows the CaptionUpdate events that the control raises.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms.Integration;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OleInterop = Microsoft.VisualStudio.OLE.Interop;

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// The Guid attribute gives this tool window type its identity in the shell.
    /// </summary>
    [ Guid( "58219067-9764-401e-9172-9e7fc40abc1a" ) ]
    public class PendingChangesToolWindow : WpfToolWindowPane
    {
        /// <summary>
        /// Both fields stay null until GetElementHost first runs, and are then set together.
        /// </summary>
        ElementHost host;
        PendingChangesControl pendingChangesControl;

        /// <summary>
        /// Returns null until Window has been read once, because the control is created only in
        /// GetElementHost.
        /// </summary>
        public PendingChangesControl PendingChangesView
        {
            get
            {
                return pendingChangesControl;
            }
        }

        /// <summary>
        /// Passes null content to the base; the hosted UI is supplied through the Window override
        /// instead.
        /// </summary>
        public PendingChangesToolWindow() :
            base(null)
        {
            this.Caption = FilesystemUIResources.PendingChangesToolWindowTitle;
            this.BitmapResourceID = 501;
            this.BitmapIndex = 1;
        }

        public override System.Windows.Forms.IWin32Window Window
        {
            get
            {
                // Reading Window is what triggers creation of the host and control.
                return GetElementHost();
            }
        }

        ElementHost GetElementHost()
        {
            // Creation runs only on the first call; later calls return the same host, so the
            // delegates and the CaptionUpdate handler are attached exactly once.
            if (host == null)
            {
                host = new ElementHost();
                pendingChangesControl = new PendingChangesControl();
                pendingChangesControl.FilterProjects = new FilterProjectsDelegate(FilterProjects);
                pendingChangesControl.UnloadProjects = new UnloadProjectsDelegate(UnloadProjects);
                pendingChangesControl.ReloadProjects = new ReloadProjectsDelegate(ReloadProjects);
                pendingChangesControl.ShareProjects = new ShareProjectsDelegate(ShareProjects);
                pendingChangesControl.GetIScmFunctions = new PendingChangesControl.IScmFunctionsDelegate(GetIScmFunctions);
                pendingChangesControl.CaptionUpdate += new EventHandler<CaptionUpdateArgs>(pendingChangesControl_CaptionUpdate);

                host.Child = pendingChangesControl;
                // Fill docking makes the hosted control take up the whole pane.
                host.Dock = System.Windows.Forms.DockStyle.Fill;
            }

            return host;
        }

        /// <summary>
        /// ScheduledUpdates wins over any description: with ScheduledUpdates true and Description
        /// "x", the caption shows the update text, not "x". With only a non-empty Description it is
        /// formatted into the title. Null or empty falls back to the plain title.
        /// </summary>
        void pendingChangesControl_CaptionUpdate(object sender, CaptionUpdateArgs e)
        {
            if (e.ScheduledUpdates)
            {
                Caption = String.Format(FilesystemUIResources.PendingChangesToolWindowTitleWithCaption, FilesystemUIResources.PendingChangesToolWindowTitle, FilesystemUIResources.PendingChangesUpdate);
            }
            else if (!String.IsNullOrEmpty(e.Description))
            {
                Caption = String.Format(FilesystemUIResources.PendingChangesToolWindowTitleWithCaption, FilesystemUIResources.PendingChangesToolWindowTitle, e.Description);
            }
            else
            {
                Caption = FilesystemUIResources.PendingChangesToolWindowTitle;
            }
        }

        /// <summary>
        /// Overload for callers that need only the matched paths; the hierarchy map is built and
        /// then discarded.
        /// </summary>
        IList<string> FilterProjects(IList<string> fileList)
        {
            Hashtable tmp;
            return FilterProjects(fileList, out tmp);
        }

        /// <summary>
        /// Returns the OS paths of project files that match loaded controllable projects, and fills
        /// hierarchyMap with those project objects as keys. Repository paths that fail
        /// ValidateRepositoryPath are dropped silently. An empty fileList gives an empty list and
        /// an empty map.
        /// </summary>
        IList<string> FilterProjects(IList<string> fileList, out Hashtable hierarchyMap)
        {
            IList<string> projectNames = new List<string>();
            hierarchyMap = new Hashtable();

            FilesystemClient instance = FilesystemClient.DefaultInstance;
            IList<string> osPaths = new List<string>();
            foreach ( string repoPath in fileList)
            {
                if (ResilientPath.ValidateRepositoryPath(repoPath))
                {
                    // Paths are resolved against the copy file area held by SyncCache.
                    string osPath = instance.GetOSPath(SyncCache.Instance.GetCopyFileArea(), repoPath, null);
                    // Collapses duplicates, so two repository paths that resolve to the same
                    // project file yield one OS path.
                    if (!osPaths.Contains(osPath))
                    {
                        osPaths.Add(osPath);
                    }
                }
            }

            IScmFunctions scmFunctions = base.Package as IScmFunctions;
            IList<IVsSccProject2> loadedProjects = scmFunctions.GetLoadedControllableProjects();
            foreach(IVsSccProject2 p in loadedProjects)
            {
                // see if the project's file name matches our fileList
                string projFile = scmFunctions.GetProjectFileName(p);
                foreach(string osPath in osPaths)
                {
                    // The break stops after the first matching path, so each loaded project
                    // contributes at most one entry to the list and the map.
                    if (ResilientPath.Equals(projFile, osPath))
                    {
                        projectNames.Add(osPath);
                        hierarchyMap[p] = true; // don't care about the value - just the presence of the key
                        break;
                    }
                }
            }

            return projectNames;
        }

        /// <summary>
        /// Each project is looked up by unique name and then closed with the unload option.
        /// ThrowOnFailure throws on the first failing HRESULT, so projects later in the list are
        /// left as they are.
        /// </summary>
        void UnloadProjects(IList<string> projectFileList)
        {
            IVsSolution solution = GetService(typeof(SVsSolution)) as IVsSolution;

            IVsHierarchy pHier;
            foreach (string projectFile in projectFileList)
            {
                ErrorHandler.ThrowOnFailure( solution.GetProjectOfUniqueName(projectFile, out pHier));
                ErrorHandler.ThrowOnFailure(solution.CloseSolutionElement((uint)__VSSLNCLOSEOPTIONS.SLNCLOSEOPT_UnloadProject, pHier, 0));
            }
        }

        /// <summary>
        /// Locates the project tree window and shows it. It then walks every project in the
        /// solution, selects each one named in projectFileList, and runs the standard ReloadProject
        /// command on that selection.
        /// </summary>
        void ReloadProjects(IList<string> projectFileList)
        {
            IVsUIShell uiShell = GetService(typeof(SVsUIShell)) as IVsUIShell;
            IVsSolution solution = GetService(typeof(SVsSolution)) as IVsSolution;
            IVsWindowFrame projectExplorerFrame = null;
            IVsUIHierarchyWindow projectTreeWindow = null;
            // Persistence slot of the tool window whose frame is looked up below.
            Guid pguidPersistenceSlot = new Guid("{3AE79031-E1BC-11D0-8F78-00A0C9110057}");

            if (uiShell != null)
            {
                // Only when the frame is found is its DocView read as an IVsUIHierarchyWindow;
                // otherwise projectTreeWindow stays null and nothing is reloaded.
                if (uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFrameOnly, ref pguidPersistenceSlot, out projectExplorerFrame) == VSConstants.S_OK)
                {
                    object pvar;
                    projectExplorerFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out pvar);
                    projectTreeWindow = pvar as IVsUIHierarchyWindow;
                }
            }

            if (projectExplorerFrame != null)
            {
                // this will make the related project explorer pop-out if it is hidden - harmless if it's already active
                projectExplorerFrame.Show();
            }

            if (solution != null && projectTreeWindow != null)
            {
                // get the list of projects in the solution (loaded and unloaded projects, not miscellaneous files)
                IEnumHierarchies pEnum = null;
                Guid empty = Guid.Empty;
                // Both loaded and unloaded projects are enumerated, so a project that is currently
                // unloaded can be matched below.
                solution.GetProjectEnum((uint)(__VSENUMPROJFLAGS.EPF_ALLINSOLUTION), ref empty, out pEnum);

                // Next fills this one-element array, so the hierarchies are fetched one at a time.
                IVsHierarchy[] hierarchy = new IVsHierarchy[1];
                uint nextIndex = 0;

                // The package supplies the project file names used for matching, and the shell's
                // command dispatcher executes the reload.
                IScmFunctions instance = base.Package as IScmFunctions;
                OleInterop.IOleCommandTarget pCmdTrgt = GetService(typeof( SUIHostCommandDispatcher )) as OleInterop.IOleCommandTarget;
                Guid pguidCmdGroup = VSConstants.GUID_VSStandardCommandSet97;

                while ( pEnum.Next(1, hierarchy, out nextIndex) == VSConstants.S_OK &&
                        nextIndex == 1) // if pceltFetched == 1 then celt was successful. If pceltFetched == 0 then celt failed.
                {
                    foreach (string projectFile in projectFileList)
                    {
                        // ResilientPath.Equals compares the requested file with the project file
                        // name of the current hierarchy.
                        if (ResilientPath.Equals(projectFile, instance.GetProjectFileName(hierarchy[0])))
                        {
                            IVsUIHierarchy hier = hierarchy[0] as IVsUIHierarchy;
                            // Selecting the matching node in the project tree makes it the target
                            // of the reload command that follows.
                            projectTreeWindow.ExpandItem(hier, VSConstants.VSITEMID_ROOT, EXPANDFLAGS.EXPF_SelectItem);
                            // re-enable projects in pending changes view that need to be refreshed
                            pCmdTrgt.Exec(ref pguidCmdGroup, (uint)VSConstants.VSStd97CmdID.ReloadProject, 0, IntPtr.Zero, IntPtr.Zero);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the hierarchy map filled by FilterProjects, whose keys are the project objects,
        /// rather than the returned path list. The whole Hashtable is handed to
        /// AddProjectsToSourceControl.
        /// </summary>
        void ShareProjects(IList<string> fileList)
        {
            // 1. get project file names
            Hashtable projectNames;
            FilterProjects(fileList, out projectNames);

            // 2. add projects to source control and map them to the workspace
            IScmFunctions instance = base.Package as IScmFunctions;
            instance.AddProjectsToSourceControl(projectNames);
        }

        /// <summary>
        /// Gives the control the package as IScmFunctions; the result is null if the package does
        /// not implement that interface.
        /// </summary>
        IScmFunctions GetIScmFunctions()
        {
            return base.Package as IScmFunctions;
        }
    }
}
