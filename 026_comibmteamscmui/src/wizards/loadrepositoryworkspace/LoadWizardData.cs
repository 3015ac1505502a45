/*
 * Holds the choices made in the repository workspace load wizard and runs the chosen load or
 * tracking operation. The constructor fixes the repository, the workspace and the initial
 * components, and picks a load path. CreateFirstPage and CreateNextPage then choose pages from
 * LoadOperation. On completion, OnReturn asks the load helper whether to go on, validates
 * according to the load option, and only then lets the base class continue. RunOperation either
 * tracks or loads the workspace under a progress monitor, and RunCompleted reports detailed errors
 * or deleted content and raises the loaded/unloaded event. The subclasses narrow a load-as to one
 * folder, file or component placed under LoadPath.
 */
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.common;
using com.ibm.team.foundation.common.util;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.json;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.resources;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Page = System.Windows.Controls.Page;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.common.events;
using System.Xml.Schema;
using com.ibm.team.scm.service;
using com.ibm.team.repository.client;
using com.ibm.team.repository.service;
using System.Security.Cryptography;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    /// <summary>
    /// Shared state for the wizard pages and the load helper: ValidateLoad passes the whole object,
    /// so the helper can read every property set here.
    /// </summary>
    public class LoadWizardData : WizardControllerWithOperationRunner
    {
        /// <summary>
        /// The last three names share COMPONENT_LOAD's value, so any test against COMPONENT_LOAD
        /// also matches them, and a switch cannot list them as separate cases.
        /// </summary>
        public enum LoadRepoOption
        {  
            COMPONENT_LOAD,
            DO_NOT_LOAD,
            RELOAD_OUT_OF_SYNC,
            LOAD_AS,
            TRACK_STREAM,
            LOAD_USING_LOADRULE,
            BROWSE_FOLDERS_LOAD,
            // The load that the load command starts: the components that the wizard shows.
            DEFAULT = COMPONENT_LOAD,
            // The names that the wizard's first page and the workspace editor use for that load.
            COMPLETE_LOAD = COMPONENT_LOAD,
            LOAD_CONFIGUTATION = COMPONENT_LOAD
        }

        private readonly ITeamRepository repository;
        public ITeamRepository Repository { get { return repository; } }

        private readonly string workspaceItemId;
        public string WorkspaceItemId { get { return workspaceItemId; } }

        private readonly string[] initialComponentItemIds;
        public string[] InitialComponentItemIds { get { return initialComponentItemIds; } }

        /// <summary>
        /// Drives page selection, the validation done on return, and whether RunOperation tracks or
        /// loads.
        /// </summary>
        public LoadRepoOption LoadOperation { get; set; }

        // load destination location
        public string LoadPath { get; set; }

        // load rule
        public string LocalLoadRuleFile { get; set; }
        /// <summary>
        /// These load-rule settings only reach FilesystemClient when LoadOperation is
        /// LOAD_USING_LOADRULE.
        /// </summary>
        public string RemoteLoadRuleFile { get; set; }
        public bool UseRemoteLoadRule { get; set; }
        public string LoadRuleFileContent { get; set; }
        public string LoadRuleFileItemId { get; set; }
        public string LoadRuleComponentId { get; set; }

        /// <summary>
        /// Non-load-rule loads pass this to LoadWorkspace; the folder, file and component
        /// subclasses replace it with a single computed entry.
        /// </summary>
        public virtual FilesystemClient.FoldersInComponent[] FoldersToLoad { get; set; }
        public string RelativePath { get; set; }
        public virtual string TargetPath { get; set; }
        public virtual string Title { get; private set; }
        public virtual string SubTitle { get; private set; }
        /// <summary>
        /// Read after ValidateLoad, which hands this object to the load helper; this class never
        /// assigns it, and a non-null, non-empty list counts as problems found.
        /// </summary>
        public List<LoadProblem> loadProblems { get; set; }
        public DependencyObject callingParent { get; set; }
        /// <summary>
        /// Set to true for the reload check in HandleLoadOptionsOnReturn and to false in
        /// populateDiscords, just before each validation reads this object.
        /// </summary>
        public bool bSingleStep { get; set; }
        /// <summary>
        /// ContinueDisconnect fills this by ref in OnReturn; TrackWorkspace and LoadWorkspace then
        /// close file areas first when it is true.
        /// </summary>
        public bool closeFileAreasAndSolution;
        /// <summary>
        /// Lets HandleLoadOptionsOnReturn stop OnReturn from passing the original result to the
        /// base class.
        /// </summary>
        private bool stopReturn;
        public bool AutomaticReload { get; set; }
        /// <summary>
        /// Passes a null load path, so the other constructor falls back to the load helper's
        /// default path.
        /// </summary>
        public LoadWizardData(DependencyObject parent, ITeamRepository repo, String workspaceItemId, string[] initialComponentItemIds, LoadRepoOption RepoOption): this(parent,
            repo, workspaceItemId, initialComponentItemIds, null, RepoOption)
        {
        }

        public LoadWizardData(DependencyObject parent, ITeamRepository repo, string workspaceItemId, string[] initialComponentItemIds, 
            string loadPath, LoadRepoOption RepoOption) : base(parent, SCMUILibraryResources.LoadWizardData_wizard_title) 
        {
            repository = repo;
            this.workspaceItemId = workspaceItemId;
            this.initialComponentItemIds = initialComponentItemIds;
            LoadOperation = RepoOption;
            // Automatic reload is on only for RELOAD_OUT_OF_SYNC and off for every other option.
            if (LoadOperation == LoadRepoOption.RELOAD_OUT_OF_SYNC)
                AutomaticReload = true;
            else
                AutomaticReload = false;;
            // A null or empty path falls back to the helper's default path.
            if (!String.IsNullOrEmpty(loadPath))
                LoadPath = loadPath;
            else
                LoadPath = ScmClientUIEnvironment.CurrentClientLoadHelper.GetLoadPath();
        }

        public override void OnReturn(object sender, WizardReturnEventArgs e)
        {
            DependencyObject parent = sender as DependencyObject;

            // Reset on every return so that a value left from an earlier attempt cannot close file
            // areas or block the return.
            closeFileAreasAndSolution = false;
            stopReturn = false;
            if (e.Result == WizardResult.Completed)
            {
                // This may set closeFileAreasAndSolution through the ref argument. A false answer
                // leaves without calling base.OnReturn, so the completed result is not passed on.
                bool bResult = ScmClientUIEnvironment.CurrentClientLoadHelper.ContinueDisconnect(parent, DialogTitle, LoadPath, ref closeFileAreasAndSolution);
                if (!bResult)
                {
                    return;
                }
                HandleLoadOptionsOnReturn(sender, parent);
                if (stopReturn) return;
            }
            // Canceled and other non-completed results reach the base class without any checks or
            // validation.
            base.OnReturn(sender, e);
        }

        /// <summary>
        /// Component, load-as and load-rule loads stop if validation fails. A reload validates in
        /// single-step mode and returns a Canceled result to the base class when it runs from the
        /// resync page or when problems were found. OnReturn then does not pass the original result
        /// on.
        /// </summary>
        protected void HandleLoadOptionsOnReturn(object sender, DependencyObject parent)
        {
            // DO_NOT_LOAD and TRACK_STREAM match neither branch, so they return without
            // validation.
            if (LoadOperation == LoadRepoOption.COMPONENT_LOAD ||
                LoadOperation == LoadRepoOption.LOAD_AS ||
                LoadOperation == LoadRepoOption.LOAD_USING_LOADRULE)
            {
                bool bResult = ValidateLoad(parent);
                if (!bResult) { stopReturn = true; return; }
            }
            else if (LoadOperation == LoadRepoOption.RELOAD_OUT_OF_SYNC)
            {
                bSingleStep = true;
                // The boolean result is ignored here; the reload decides from loadProblems and the
                // page type instead.
                ValidateLoad(parent);
                if (parent is LoadRepositoryWorkspaceResyncPageFn2
                    || (loadProblems != null && loadProblems.Count > 0))
                {
                    base.OnReturn(sender, new WizardReturnEventArgs(WizardResult.Canceled, this));
                    stopReturn = true;
                }
            }
        }
        private bool ValidateLoad(DependencyObject parent)
        {
            // The helper receives this object, so it sees LoadOperation, bSingleStep and the other
            // settings at the moment of the call.
            return ScmClientUIEnvironment.CurrentClientLoadHelper.VaildateLoad(parent, this);
        }
        protected override Object RunOperation(Object arg, IProgressMonitor monitor)
        {
            // Tracking options activate the path without loading and return null. Every other
            // option returns the LoadResultDTO that RunCompleted inspects for deleted content.
            if (LoadOperation == LoadRepoOption.DO_NOT_LOAD || LoadOperation == LoadRepoOption.TRACK_STREAM)
            {
                TrackWorkspace(monitor);
            }
            else
            {
              return LoadWorkspace(monitor);
            }
            return null;
        }

        private void TrackWorkspace(IProgressMonitor monitor)
        {
            string path = LoadPath;
            string message = (LoadOperation == LoadRepoOption.DO_NOT_LOAD) ? SCMUILibraryResources.LoadWizardData_operation_tracking_workspace : SCMUILibraryResources.LoadWizardData_operation_tracking_stream;
            // An empty destination throws before any progress work begins.
            if (path == string.Empty) throw new Exception(SCMUILibraryResources.LoadWizardData_error_destination_not_defined);
            // Six units in all: 1 for closing file areas, 1 for the directory, 2 for the file area
            // and 2 for activation.
            monitor = ProgressMonitorUtil.BeginWork(monitor, message, 6);
            try
            {
                if (closeFileAreasAndSolution) ScmClientUIEnvironment.CurrentClientLoadHelper.CloseFileAreasAndRelated(new SubProgressMonitor(monitor, 1));
                else monitor.Worked(1);
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
                monitor.Worked(1);
                SyncCache.Instance.SetCurrentCopyFileArea(path, new SubProgressMonitor(monitor, 2));
                FilesystemClient.DefaultInstance.Activate(path, repository, workspaceItemId, new SubProgressMonitor(monitor, 2));
                // Raised only after activation returns; an exception above skips this event and
                // goes to the finally block.
                FilesystemEventMediator.DefaultInstance.OnTrackWorkspace(this, repository.ConnectionInfo.RepositoryURI, path, workspaceItemId);
            }
            finally
            {
                monitor.Done();
            }
        }

        private LoadResultDTO LoadWorkspace(IProgressMonitor monitor)
        {
            string path = LoadPath;
            if (path == string.Empty) throw new Exception(SCMUILibraryResources.LoadWizardData_error_destination_not_defined);
            // Seven units in all: 1 close, 1 directory, 1 component fetch, 2 file area and 2 load.
            // When no working copy is registered, the fetch unit is never reported before Done.
            monitor = ProgressMonitorUtil.BeginWork(monitor, 
                string.Format(SCMUILibraryResources.LoadWizardData_operation_loading_workspace, path), 7);
            try
            {
                if (closeFileAreasAndSolution) ScmClientUIEnvironment.CurrentClientLoadHelper.CloseFileAreasAndRelated(new SubProgressMonitor(monitor, 1));
                else monitor.Worked(1);
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
                monitor.Worked(1);

                // Looks up whether the workspace is already registered locally; its components are
                // fetched only in that case.
                WorkspaceWorkingCopy wsWorkingCopy = WorkspaceRegistry.DefaultInstance.GetWorkspace(repository, workspaceItemId);

                if (wsWorkingCopy != null)
                    WorkspaceRegistry.DefaultInstance.GetComponentsForWorkspace(wsWorkingCopy, true, new SubProgressMonitor(monitor, 1));
  
                SyncCache.Instance.SetCurrentCopyFileArea(path, new SubProgressMonitor(monitor, 2));
                // The load-rule path passes the rule source settings. The other path passes
                // FoldersToLoad, which is the single subclass entry for load-as, or whatever a
                // page set.
                if (LoadOperation == LoadRepoOption.LOAD_USING_LOADRULE)
                    return FilesystemClient.DefaultInstance.LoadWorkspace(path, repository, workspaceItemId, UseRemoteLoadRule, 
                        LocalLoadRuleFile, LoadRuleFileContent, LoadRuleComponentId, LoadRuleFileItemId, new SubProgressMonitor(monitor, 2)); // might throw a reportable exception
                else
                    return FilesystemClient.DefaultInstance.LoadWorkspace(path, repository, workspaceItemId, FoldersToLoad, new SubProgressMonitor(monitor, 2));
            }
            finally
            {
                // Runs on success and on exceptions, so the monitor is always finished.
                monitor.Done();
            }
        }

        protected override void RunCompleted(object arg, object result, bool isCancelled, Exception error)
        {
            if (isCancelled || error != null)
            {
                // When a repository error carries child messages, they are shown and the method
                // returns early, which skips base.RunCompleted and the loaded/unloaded event. For
                // example, children [{"-message":"A"},{"-message":""}] yield the single detail
                // "A".
                if (error is TeamRepositoryException)
                {
                    var ee = error as TeamRepositoryException;
                    var details = ParseExceptionForDetails(ee.ErrorStatusData as JSONObject);
                    if (details != null && details.Count > 0)
                    {
                        DetailedMultipleMessageDialog dialog =
                            new DetailedMultipleMessageDialog(Parent, DialogTitle, error.Message,
                                                              details.ToArray(), SystemIcons.Warning, BasicMessageDialog.OK_Cancel,
                                                              MessageBoxResult.OK);
                                WPFUtil.ShowModalDialog(dialog);
                        return;
                    }
                }
                // Cancellation and errors without child messages go to the base handling; the
                // event is still raised afterwards.
                base.RunCompleted(arg, result, isCancelled, error);
                //there is no way to know what needs reload
                FilesystemEventMediator.DefaultInstance.OnElementsLoadedUnloaded(this, FilesystemClient.DefaultInstance.CurrentSandbox);
            }
            else
            {
                if (result != null && result is LoadResultDTO)
                {
                    LoadResultDTO loadResultDTO = result as LoadResultDTO;
                    var sandBoxUpdateDelimmaDTO = loadResultDTO.SandboxUpdateDilemma;
                    // A warning appears only when the dilemma lists at least one deleted
                    // shareable; a tracking run returns null and skips this.
                    if (sandBoxUpdateDelimmaDTO != null &&
                        sandBoxUpdateDelimmaDTO.DeletedContentShareables != null &&
                        sandBoxUpdateDelimmaDTO.DeletedContentShareables.Length > 0)
                        DisplayDeletedContentWarningMessage(sandBoxUpdateDelimmaDTO.DeletedContentShareables);
                }

                //there is no way to know what needs reload
                ScmClientUIEnvironment.CurrentClientLoadHelper.LoadCompleted(LoadOperation, LoadPath);
                // Raised after LoadCompleted on every successful run, whether it loaded or
                // tracked.
                FilesystemEventMediator.DefaultInstance.OnElementsLoadedUnloaded(this, FilesystemClient.DefaultInstance.CurrentSandbox);
            }
        }

        public override Page CreateFirstPage()
        {
            // A reload skips the option page: it validates with no parent first, so the resync
            // page is built after validation has run.
            if (LoadOperation == LoadRepoOption.RELOAD_OUT_OF_SYNC)
            {
                ValidateLoad(null);
                return new LoadRepositoryWorkspaceResyncPageFn2(this);
            }
            return new LoadRepositoryWorkspacePageFn1(this);
        }

        public override Page CreateNextPage(Page currentPage)
        {
            // The first page leads to the second; from any other page the next page is
            // GetThirdPage's null.
            return currentPage is LoadRepositoryWorkspacePageFn1 ? GetSecondPage() : GetThirdPage();
        }

        /// <summary>
        /// Reload still validates here before it builds the resync page, matching CreateFirstPage.
        /// Load-rule loads get the rule page, and every other option gets the general second page.
        /// </summary>
        public Page GetSecondPage()
        {
            if (LoadOperation == LoadRepoOption.RELOAD_OUT_OF_SYNC)
            {
                ValidateLoad(null);
                return new LoadRepositoryWorkspaceResyncPageFn2(this);
            }
            else if (LoadOperation == LoadRepoOption.LOAD_USING_LOADRULE)
                return new LoadRepositoryWorkspaceLoadRulePageFn2(this);
            else return new LoadRepositoryWorkspacePageFn2(this);
        }

        public Page GetThirdPage()
        {
            return null;
        }

        /// <summary>
        /// Validates in multi-step mode and reports whether any problems were collected; a null
        /// list counts as none.
        /// </summary>
        public bool populateDiscords(Object sender)
        {
            bSingleStep = false;
            ValidateLoad(sender as DependencyObject);
            return loadProblems != null && loadProblems.Count > 0;
        }

        /// <summary>
        /// Builds one full path per deleted item by joining the sandbox path with each relative
        /// segment in order. For example, sandbox S with segments [a, b] becomes Combine(Combine(S,
        /// a), b).
        /// </summary>
        private void DisplayDeletedContentWarningMessage(ShareableDTO[] deletedContents)
        {
            string[] messages = new string[deletedContents.Length];
            int count = 0;
            foreach(ShareableDTO deletedContent in deletedContents)
            {
                PathDTO relativPath= deletedContent.RelativePath;
                String path = deletedContent.SandboxPath;
                foreach (String segment in relativPath.Segments)
                {
                    path = ResilientPath.Combine(path, segment);
                }
                messages[count++] = path;
            }

            DetailedMultipleMessageDialog dialog = new DetailedMultipleMessageDialog(Parent, 
                    SCMUILibraryResources.CanNotLoadContentTitle, SCMUILibraryResources.DeletedShareablesMessage,
                    messages, SystemIcons.Warning, BasicMessageDialog.OK, MessageBoxResult.OK);
            WPFUtil.ShowModalDialog(dialog);
        }

        /// <summary>
        /// Returns null when there is no status data or no "-children" array, and otherwise a list
        /// of the non-empty "-message" strings, which may be empty. RunCompleted treats null and
        /// empty alike as no details.
        /// </summary>
        private List<string> ParseExceptionForDetails(JSONObject data)
        {
            List<string> details = null;
            if (data == null)
            { return null; }
            JSONArray children = data["-children"] as JSONArray;
            if (children != null && children.Count != 0)
            {
                details = new List<string>(children.Count);
                string message = null;
                foreach (JSONObject child in children)
                {
                    if (child != null)
                    {
                        message = child.Get("-message") as string;
                        if (!String.IsNullOrEmpty(message)) { details.Add(message); }
                    }
                }
            }
            return details;
        }

        /// <summary>
        /// False for a null or empty name and for a path that does not exist as a file.
        /// </summary>
        internal static bool IsValidFile(string file)
        {
            // test whether such a file exists
            return !String.IsNullOrEmpty(file) && System.IO.File.Exists(file); 
        }
    }

    /// <summary>
    /// A load-as whose target folder is LoadPath joined with a relative path, or with Name when no
    /// relative path is set.
    /// </summary>
    public class LoadAsWizardData : LoadWizardData
    {
        public LoadAsWizardData(DependencyObject parent, ITeamRepository repo, String workspaceItemId) : 
            base(parent, repo, workspaceItemId, null, LoadRepoOption.LOAD_AS) { }
        public virtual string Name { get; set; }

        public override string TargetPath
        {
            get
            {
                // For example, LoadPath "C:\ws" with an empty RelativePath and Name "proj" yields
                // the combined path of "C:\ws" and "proj".
                string relativeToTarget = string.IsNullOrEmpty(RelativePath) ? Name : RelativePath;
                string targetPath = ResilientPath.Combine(LoadPath, relativeToTarget);
                // Forward slashes become the platform separator, so a decoded repository path such
                // as "a/b" matches local path form.
                return targetPath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }
            // The getter never reads the stored value, so setting TargetPath does not change what
            // is returned.
            set { base.TargetPath = value; }
        }
    }

    public class LoadFolderAsWizardData : LoadAsWizardData
    {
        private FolderWrapper folderWrapper;
        public override FilesystemClient.FoldersInComponent[] FoldersToLoad
        {
            get
            {
                // A new one-element array is built on every read from the wrapper and the current
                // RelativePath; a value given to the setter is not returned by the getter.
                FilesystemClient.FoldersInComponent fic =
                    new FilesystemClient.FoldersInComponent(folderWrapper.ComponentId, folderWrapper.FolderId, "folder", RelativePath);
                return new FilesystemClient.FoldersInComponent[] { fic };
            }
            set { base.FoldersToLoad = value; }
        }
        /// <summary>
        /// The name always comes from the wrapped folder item; a set value is stored in the base
        /// but not returned here.
        /// </summary>
        public override string Name { get {return folderWrapper.FolderItem.Name;} set {base.Name = value;} }
        public override string Title { get { return SCMUILibraryResources.LOAD_REPOSITORY_FOLDER; } }
        public override string SubTitle { get { return string.Format(SCMUILibraryResources.SPECIFY_LOAD_FOLDER, RelativePath); } }

        public LoadFolderAsWizardData(DependencyObject parent, ITeamRepository repo, FolderWrapper wrapper, VersionableDTO versionable) :
            base(parent, repo, wrapper.WorkspaceId)
        { 
            folderWrapper = wrapper;
            // The versionable's path is URL-decoded, so "%20" and "+" become spaces before it is
            // used as the relative load path.
            RelativePath = System.Web.HttpUtility.UrlDecode(versionable.Path);
        }
    }

    public class LoadFileAsWizardData : LoadAsWizardData
    {
        private FileItemWrapper fileItemWrapper;
        public override FilesystemClient.FoldersInComponent[] FoldersToLoad
        {
            get
            {
                // The same one-element pattern as the folder case, but with the file item's id and
                // the "file" label.
                FilesystemClient.FoldersInComponent fic =
                    new FilesystemClient.FoldersInComponent(fileItemWrapper.ComponentId, fileItemWrapper.FileItemId, "file", RelativePath);
                return new FilesystemClient.FoldersInComponent[] { fic };
            }
            set { base.FoldersToLoad = value; }
        }
        /// <summary>
        /// The name always comes from the wrapper, whatever was set.
        /// </summary>
        public override string Name { get { return fileItemWrapper.Name; } set { base.Name = value; } }
        public override string Title { get { return SCMUILibraryResources.LOAD_REPOSITORY_FILE; } }
        public override string SubTitle { get { return string.Format(SCMUILibraryResources.SPECIFY_LOAD_FILE, RelativePath); } }

        public LoadFileAsWizardData(DependencyObject parent, ITeamRepository repo, FileItemWrapper wrapper, VersionableDTO versionable) :
            base(parent, repo, wrapper.WorkspaceId)
        {
            fileItemWrapper = wrapper;
            RelativePath = System.Web.HttpUtility.UrlDecode(versionable.Path);
        }
    }

    public class LoadComponentAsWizardData : LoadAsWizardData
    {
        private ComponentWrapper componentWrapper;
        public override FilesystemClient.FoldersInComponent[] FoldersToLoad
        {
            get
            {
                // This overload takes no kind label and loads the component's root folder.
                FilesystemClient.FoldersInComponent fic =
                    new FilesystemClient.FoldersInComponent(componentWrapper.ComponentId, RootFolderId, RelativePath);
                return new FilesystemClient.FoldersInComponent[] { fic };
            }
            set { base.FoldersToLoad = value; }
        }
        public override string Name { get { return componentWrapper.ComponentName; } set { base.Name = value; } }
        public override string Title { get { return SCMUILibraryResources.LOAD_REPOSITORY_FOLDER; } }
        public override string SubTitle { get { return string.Format(SCMUILibraryResources.SPECIFY_LOAD_COMPONENT, componentWrapper.ComponentName); } }

        private string RootFolderId { get; set; }

        public LoadComponentAsWizardData(DependencyObject parent, ITeamRepository repo, ComponentWrapper wrapper, Component component) :
            base(parent, repo, wrapper.WorkspaceId)
        {
            componentWrapper = wrapper;
            // Defaulting to the component name makes TargetPath resolve to LoadPath joined with
            // that name.
            RelativePath = wrapper.ComponentName;
            // The root folder id is read once here, so FoldersToLoad does not need the Component
            // object later.
            RootFolderId = component.RootFolder.ItemId;
        }
    }
}
