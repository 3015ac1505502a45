/*
 * Lets a user view and change read access for selected files, folders and symbolic links of a
 * component. GetContributedMenuItem builds a menu item whose command is bound to CmdExecuted and
 * CmdCanExecute, and ValidateInputArgs gates both. Executing hands HandleAccessOperationRun to an
 * OperationRunner to fetch current permissions. HandleAccessOperationRunCompleted then turns the
 * first report into an AccessPermissionData scope, shows the selection dialog and writes the
 * chosen scope back into the same ReadAccessHandlerArguments. SaveAccessPermission runs
 * SaveAccessOperationRun with that changed object, and SaveAccessOperationRunCompleted raises a
 * read-access-changed event only when the save succeeds.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.commands;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.itemssources.filebrowser;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.common.rest;
using com.ibm.team.filesystem.client.rest.parameters;
using System.Windows.Controls.Primitives;
using System;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.handlers
{
    /// <summary>
    /// Holds no state of its own. All state for one invocation travels in the
    /// ReadAccessHandlerArguments passed as the command parameter, which the fetch step and the
    /// dialog step change before the save reads it.
    /// </summary>
    public static class AccessPermissionHandler
    {
        // ---------------------------------------------------------------
        // versionable item handling
        private const string VERSIONABLE_FILE_ITEM_NAMESPACE = "com.ibm.team.filesystem";
        /// <summary>
        /// Type names sent by the fetch. Files and symbolic links use the filesystem namespace, and
        /// folders use the scm namespace.
        /// </summary>
        private const string VERSIONABLE_FILE_ITEM_TYPE = "FileItem";
        private const string VERSIONABLE_FOLDER_ITEM_NAMESPACE = "com.ibm.team.scm";
        /// <summary>
        /// ValidateInputArgs compares each versionable's Type with this constant, case-sensitively,
        /// to decide whether parent seed details are required.
        /// </summary>
        private const string VERSIONABLE_FOLDER_ITEM_TYPE = "Folder";

        // ---------------------------------------------------------------
        // permission handling
        private const string PRIVATE_SCOPE_ITEM_NAMESPACE = "com.ibm.team.repository";
        /// <summary>
        /// Read-context identifiers used by SaveAccessOperationRun. A private scope points at a
        /// Contributor item, and project and team areas point at process items.
        /// </summary>
        private const string PRIVATE_SCOPE_ITEM_TYPE = "Contributor";

        private const string PROJECTAREA_SCOPE_ITEM_NAMESPACE = "com.ibm.team.process";
        private const string PROJECTAREA_SCOPE_ITEM_TYPE = "ProjectArea";

        /// <summary>
        /// Team areas have no namespace constant of their own; SaveAccessOperationRun pairs this
        /// type with PROJECTAREA_SCOPE_ITEM_NAMESPACE.
        /// </summary>
        private const string TEAMAREA_SCOPE_ITEM_TYPE = "TeamArea";

        /// <summary>
        /// Builds the menu entry for one selection. If arg fails ValidateInputArgs, the item is
        /// returned disabled with no command and no binding, so it cannot execute. Otherwise the
        /// binding sends execute and can-execute queries back to this class, with arg as the
        /// parameter.
        /// </summary>
        public static ContributedMenuItem GetContributedMenuItem(ReadAccessHandlerArguments arg)
        {
            ContributedMenuItem menuItem = new ContributedMenuItem();
            menuItem.Header = SCMUIConstants.CHANGE_ACCESS_CONTROL_ACTION;
            menuItem.Icon = null;
            menuItem.CommandParameter = arg;
            menuItem.MenuGroup = MenuGroup.AfterEdition;                
            menuItem.Relevance = 8;
            if (ValidateInputArgs(arg))
            {
                // The binding sits on the menu item itself, so the routed command raised from this
                // item is handled by CmdExecuted and CmdCanExecute.
                menuItem.CommandBindings.Add(new System.Windows.Input.CommandBinding(SCMUILibraryCommands.ChangeAccessControl, CmdExecuted, CmdCanExecute));
                menuItem.Command = SCMUILibraryCommands.ChangeAccessControl;
                menuItem.IsEnabled = true;
            }
            else
            {
                menuItem.IsEnabled = false;
            }
            return menuItem;
        }

        #region Error Handling

        private static String ActionTitle
        {
            get { return SCMUIConstants.CHANGE_ACCESS_CONTROL_ACTION; }
        }

        private static string ErrorMessage
        {
            get { return SCMUILibraryResources.AccessPermissions_SetPermissionIncomplete; }
        }
        #endregion Error Handling

        /// <summary>
        /// Starts the fetch. The sender must be a DependencyObject because it becomes the owner of
        /// the progress dialog; if the sender or parameter is invalid, the method only traces an
        /// error. The progress dialog, titled by ActionTitle, is the viewer for an OperationRunner
        /// that gets HandleAccessOperationRun and its completion callback together with the
        /// argument object.
        /// </summary>
        private static void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (args == null || sender == null || !(sender is DependencyObject) || args.Parameter == null
                                                    || !(args.Parameter is ReadAccessHandlerArguments))
            {
                RTCTrace.Msg(TraceLevel.Error, "AccessPermissionHandler.PerformExecute(): Invalid input argument or type");
                return;
            }
            IProgressViewer progressDialog = new ProgressMonitorDialog(sender as DependencyObject, ActionTitle);
            OperationRunner<ReadAccessHandlerArguments, ScmVersionablePermissionsResult> opRunner = new OperationRunner<ReadAccessHandlerArguments, ScmVersionablePermissionsResult>(progressDialog);
            opRunner.Run(HandleAccessOperationRun, args.Parameter as ReadAccessHandlerArguments, HandleAccessOperationRunCompleted);

        }

        /// <summary>
        /// If the parameter is missing or of another type, CanExecute stays at its default of
        /// false. Otherwise it takes the result of ValidateInputArgs, which is evaluated again on
        /// every requery.
        /// </summary>
        private static void CmdCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if (args == null || args.Parameter == null || !(args.Parameter is ReadAccessHandlerArguments))
            {
                return;
            }
            args.CanExecute = ValidateInputArgs(args.Parameter as ReadAccessHandlerArguments);
        }
        /// <summary>
        /// Precondition check shared by menu creation and can-execute. It requires a repository
        /// URL, a component id and at least one versionable. If any versionable is a folder, all
        /// three parent seed fields must also be set; these are the seed that
        /// SaveAccessOperationRun needs when children are included. Example: one file plus one
        /// folder with an empty parentSeed_Type returns false.
        /// </summary>
        private static bool ValidateInputArgs(ReadAccessHandlerArguments arg)
        {
            if (arg == null)
            {
                RTCTrace.Msg(TraceLevel.Warning, "AccessPermissionHandler.ValidateInputArgs(): Null args");
                return false;
            }
            if (string.IsNullOrEmpty(arg.repositoryURL) || string.IsNullOrEmpty(arg.componentID) || arg.versionables == null || arg.versionables.Count <= 0)
            {
                RTCTrace.Msg(TraceLevel.Warning, "AccessPermissionHandler.ValidateInputArgs(): Null repository URL or component id or versionable");
                return false;
            }

            // ensure folder details populated if there are any folders amongst versionables
            foreach (VersionableInfo versionable in arg.versionables)
            {
                // Only an exact, case-sensitive "Folder" triggers the seed check. The fetch, by
                // contrast, treats every unrecognised type as a folder.
                if (VERSIONABLE_FOLDER_ITEM_TYPE.Equals(versionable.Type))
                {
                    if (string.IsNullOrEmpty(arg.parentSeed_ItemID) || string.IsNullOrEmpty(arg.parentSeed_repoUrl) ||
                        string.IsNullOrEmpty(arg.parentSeed_Type))
                    {
                        RTCTrace.Msg(TraceLevel.Warning,
                                     "AccessPermissionHandler.ValidateInputArgs(): Invalid folder details");
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Fetch step run by the OperationRunner. It turns each versionable into matching entries
        /// of three parallel arrays (id, type, namespace), looks up the repository by URL and asks
        /// ScmClient for the current permissions. It returns null before any progress begins when
        /// the component id is empty or there are no versionables; the completion handler then
        /// shows nothing. It also sets arg.IsFolderSelected when any entry falls into the folder
        /// branch, and that flag is later passed to the dialog.
        /// </summary>
        public static ScmVersionablePermissionsResult HandleAccessOperationRun(ReadAccessHandlerArguments arg, IProgressMonitor monitor)
        {
            if (arg == null || string.IsNullOrEmpty(arg.componentID) || arg.versionables.Count<1)
            {
                return null;
            }
            // All ten units begun here are passed to the SubProgressMonitor used for the server
            // call.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.AccessPermissions_FetchingPermissions, 10);
            try
            {
                var repoURL = arg.repositoryURL;
                ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoURL);
                if (repo == null)
                {
                    // A URL for which the client has no repository is reported as
                    // UnknownRepositoryException, which carries the list of known repositories.
                    throw new UnknownRepositoryException(repoURL, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
                }
                ParmsGetVersionablePermissions parm = new ParmsGetVersionablePermissions();
                parm.componentId = arg.componentID;
                // This is always true after the guard above. Each array is sized to the
                // versionable count, so index i describes the same item in all three arrays.
                if (arg.versionables.Count > 0)
                {
                    parm.versionableItemId = new String[arg.versionables.Count];
                    parm.versionableItemType = new String[arg.versionables.Count];
                    parm.versionableItemTypeNamespace = new String[arg.versionables.Count];
                }
                for (int i = 0; i < arg.versionables.Count; i++)
                {
                    parm.versionableItemId[i] = arg.versionables[i].ItemID;
                    // Matching ignores case. "file", "File" and "FileItem" all become FileItem,
                    // and the three spellings of symbolic link become SymbolicLink. Any other
                    // value is sent as a Folder: for example, "Directory" becomes Folder in
                    // com.ibm.team.scm and also sets IsFolderSelected.
                    if (arg.versionables[i].Type.Equals("File", StringComparison.InvariantCultureIgnoreCase)|| 
                        arg.versionables[i].Type.Equals(VERSIONABLE_FILE_ITEM_TYPE, StringComparison.InvariantCultureIgnoreCase))
                    {
                        parm.versionableItemType[i] = VERSIONABLE_FILE_ITEM_TYPE;
                        parm.versionableItemTypeNamespace[i] = VERSIONABLE_FILE_ITEM_NAMESPACE;
                    }
                    else if (arg.versionables[i].Type.Equals("symbolic_link", StringComparison.InvariantCultureIgnoreCase)||
                        arg.versionables[i].Type.Equals("SYM_LINK", StringComparison.InvariantCultureIgnoreCase) ||
                        arg.versionables[i].Type.Equals("SymbolicLink", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Symbolic links share the filesystem namespace with files but keep their
                        // own type name.
                        parm.versionableItemType[i] = "SymbolicLink";
                        parm.versionableItemTypeNamespace[i] = VERSIONABLE_FILE_ITEM_NAMESPACE;
                    }
                    else
                    {
                        parm.versionableItemType[i] = VERSIONABLE_FOLDER_ITEM_TYPE;
                        parm.versionableItemTypeNamespace[i] = VERSIONABLE_FOLDER_ITEM_NAMESPACE;
                        arg.IsFolderSelected = true;
                    } 
                }
                // Cancellation is honoured here, after the request is built and before the server
                // call.
                ProgressMonitorUtil.CheckCancel(monitor);

                return ScmClient.DefaultInstance.GetVersionablePermissions(repo, parm, new SubProgressMonitor(monitor, 10));
            }
            finally
            {
                // Done is called on the monitor returned by BeginWork whether the fetch returns or
                // throws.
                monitor.Done();
            }
        }

        /// <summary>
        /// Completion step for the fetch. It does nothing on cancel or on a null result, and it
        /// reports exceptions through ExceptionHandler. Otherwise it reads only the first report:
        /// no reports means public; an inaccessible report shows an access-denied error and stops;
        /// a recognised read-context item type selects public, private, project-area or team-area
        /// scope. If the user confirms the dialog, the chosen values are written into arg and the
        /// save starts.
        /// </summary>
        public static void HandleAccessOperationRunCompleted(ReadAccessHandlerArguments arg, ScmVersionablePermissionsResult result, Boolean cancelled, Exception error)
        {
            if (cancelled)
                return;

            if (error != null)
            {
                ExceptionHandler.Handle(SCMUILibraryResources.AccessPermissions_FetchingPermissions, SCMUILibraryResources.AccessPermissions_ErrorFetchingPermissions, error);
                return;
            }
            if (result == null)
                return;

            var repoURL = arg.repositoryURL;
            ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoURL);
            if (repo == null)
            {
                // This throw is outside the try block below, so the catch there does not trace it.
                throw new UnknownRepositoryException(repoURL, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
            }

            try
            {
                AccessPermissionData data = new AccessPermissionData();
                // If AccessScope is still null after the checks below, the reply was not
                // recognised.
                data.AccessScope = null;
                // A reply with no reports is taken as no read restriction, that is, public scope.
                if (result.Reports == null || result.Reports.Length == 0)
                {
                    data.AccessScope = AccessPermissionData.PUBLIC_SCOPE;
                }
                else
                {
                    // The flag is a string compared case-sensitively with "true". Any other value,
                    // such as "True", falls through to the scope checks.
                    if (result.Reports[0].IsReportOfInaccessible != null && result.Reports[0].IsReportOfInaccessible.Equals("true"))
                    {
                        MessageDialog.DetailedError(null, SCMUILibraryResources.AccessPermissions_FetchingPermissions, 
                            SCMUILibraryResources.AccessPermissions_AccessDeniedTitle,
                            SCMUILibraryResources.AccessPermissions_AccessDeniedMessage);
                        return;
                    }
                    // Item types are matched case-insensitively against the AccessPermissionData
                    // constants, and only the non-public scopes copy an owner label. A type that
                    // matches none of them leaves AccessScope null.
                    if (result.Reports[0].ReadContext!=null && result.Reports[0].ReadContext.ItemType!=null)
                    {
                        if (result.Reports[0].ReadContext.ItemType.Equals(AccessPermissionData.PUBLIC_SCOPE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            data.AccessScope = AccessPermissionData.PUBLIC_SCOPE;
                        }
                        else if (result.Reports[0].ReadContext.ItemType.Equals(AccessPermissionData.PRIVATE_SCOPE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            data.AccessScope = AccessPermissionData.PRIVATE_SCOPE;
                            data.ScopeOwnerlabel = result.Reports[0].ReadContextLabel;
                        }
                        else if (result.Reports[0].ReadContext.ItemType.Equals(AccessPermissionData.PROJECT_AREA_SCOPE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            data.AccessScope = AccessPermissionData.PROJECT_AREA_SCOPE;
                            data.ScopeOwnerlabel = result.Reports[0].ReadContextLabel;
                        }
                        else if (result.Reports[0].ReadContext.ItemType.Equals(AccessPermissionData.TEAM_AREA_SCOPE, StringComparison.InvariantCultureIgnoreCase))
                        {
                            data.AccessScope = AccessPermissionData.TEAM_AREA_SCOPE;
                            data.ScopeOwnerlabel = result.Reports[0].ReadContextLabel;
                        }
                    }
                }
                if (data.AccessScope == null) // shouldnt happen - something wrong with server or reply object
                {
                    MessageDialog.DetailedError(null, SCMUILibraryResources.AccessPermissions_FetchingPermissions,
                                        SCMUILibraryResources.AccessPermissions_ErrorFetchingPermissions, SCMUILibraryResources.AccessPermission_FailedAccessPermission);
                    return;
                }

                // The dialog has no owner. arg.IsFolderSelected, set during the fetch, is passed
                // through to it.
                AccessPermissionSelectionDialog dialog = new AccessPermissionSelectionDialog(null, repo, data, arg.IsFolderSelected);

                WPFUtil.ShowModalDialog(dialog);

                // The comparison uses == true, so both a null result and false skip the save.
                if (dialog.DialogResult==true)
                {
                    // These three fields are all that the dialog step adds to arg;
                    // SaveAccessOperationRun reads them back from the same object.
                    AccessPermissionData newData = dialog._Permission_Page.PermissionData;
                    arg.changeAccess_ScopeVisibility = newData.AccessScope;
                    arg.changeAccess_ScopeItemID = newData.ScopeOwnerItemId;
                    arg.changeAccess_IncludeChildrenTrue = newData.IncludeChildren;

                    SaveAccessPermission(arg);
                }
            }
            catch (Exception e)
            {
                // Failures while building the data, showing the dialog or starting the save are
                // only traced; the user is not shown them.
                RTCTrace.Msg(TraceLevel.Error, "Error in AccessPermissionHandler:HandleAccessOperationRunCompleted " + e.Message);
            }
        }

        /// <summary>
        /// Runs the save the same way as the fetch. The progress dialog has no owner here, because
        /// the completion handler has no sender to pass.
        /// </summary>
        private static void SaveAccessPermission(ReadAccessHandlerArguments readAccessHandlerArguments)
        {
            IProgressViewer progressDialog = new ProgressMonitorDialog(null, SCMUILibraryResources.AccessPermissions_SettingPermissions);
            OperationRunner<ReadAccessHandlerArguments, bool> opRunner = new OperationRunner<ReadAccessHandlerArguments, bool>(progressDialog);
            opRunner.Run(SaveAccessOperationRun, readAccessHandlerArguments, SaveAccessOperationRunCompleted);
        }

        /// <summary>
        /// Save step. It returns false when the component id or versionables are missing, when no
        /// scope was chosen, or when include-children is set without all three parent seed fields.
        /// The seed check comes after progress has begun, and the finally block still calls Done.
        /// Otherwise it builds the request and returns true after SetVersionablePermissions
        /// returns; an exception from that call propagates out of the step after Done.
        /// </summary>
        private static bool SaveAccessOperationRun(ReadAccessHandlerArguments arg, IProgressMonitor monitor)
        {
            if (arg == null || string.IsNullOrEmpty(arg.componentID) || arg.versionables.Count < 1)
            {
                return false;
            }
            if (string.IsNullOrEmpty(arg.changeAccess_ScopeVisibility))
            {
                return false;
            }
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.AccessPermissions_SettingPermissions, 10);
            try
            {
                var repoURL = arg.repositoryURL;
                ITeamRepository repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repoURL);
                if (repo == null)
                {
                    throw new UnknownRepositoryException(repoURL, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
                }
                ParmsSetVersionablePermissionsRequest parm = new ParmsSetVersionablePermissionsRequest();
                parm.componentItemId = arg.componentID;
                parm.repositoryUrl = repoURL;
                // A read context is created up front and filled in for each scope. Public scope
                // replaces it with null, so no read context is sent.
                parm.readContext = new ParmsItemHandle();
                

                // Scopes are compared here with ==, which is ordinal and case-sensitive, against
                // the value the dialog set in newData.AccessScope. A value matching none of the
                // four leaves the empty read context in the request.
                if (arg.changeAccess_ScopeVisibility == AccessPermissionData.PUBLIC_SCOPE)
                {
                    parm.readContext = null;
                }
                else if (arg.changeAccess_ScopeVisibility == AccessPermissionData.PRIVATE_SCOPE)
                {
                    parm.readContext.itemId = arg.changeAccess_ScopeItemID;
                    parm.readContext.itemTypeName = PRIVATE_SCOPE_ITEM_TYPE;
                    parm.readContext.itemTypeNamespace = PRIVATE_SCOPE_ITEM_NAMESPACE;
                }
                else if (arg.changeAccess_ScopeVisibility == AccessPermissionData.PROJECT_AREA_SCOPE)
                {
                    parm.readContext.itemId = arg.changeAccess_ScopeItemID;
                    parm.readContext.itemTypeName = PROJECTAREA_SCOPE_ITEM_TYPE;
                    parm.readContext.itemTypeNamespace = PROJECTAREA_SCOPE_ITEM_NAMESPACE;
                }
                else if (arg.changeAccess_ScopeVisibility == AccessPermissionData.TEAM_AREA_SCOPE)
                {
                    parm.readContext.itemId = arg.changeAccess_ScopeItemID;
                    parm.readContext.itemTypeName = TEAMAREA_SCOPE_ITEM_TYPE;
                    parm.readContext.itemTypeNamespace = PROJECTAREA_SCOPE_ITEM_NAMESPACE;
                }
                // This is always true after the guard at the top; the array gets one slot per
                // versionable.
                if (arg.versionables.Count > 0)
                {
                    parm.versionables = new ParmsVersionable[arg.versionables.Count];
                }
                // As in the fetch, the three symbolic-link spellings and the fallback to folder
                // for every other value keep both steps agreeing on each item's kind.
                for(int i=0; i<arg.versionables.Count; i++)
                {
                    ParmsVersionable v = new ParmsVersionable();
                    v.itemId = arg.versionables[i].ItemID;
                    // Save uses lowercase type names; "File" and "FileItem", as accepted by the
                    // fetch, map to file.
                    if (arg.versionables[i].Type.Equals("File", StringComparison.InvariantCultureIgnoreCase) ||
                        arg.versionables[i].Type.Equals(VERSIONABLE_FILE_ITEM_TYPE, StringComparison.InvariantCultureIgnoreCase))
                        v.versionableItemType = "file";
                    else if (arg.versionables[i].Type.Equals("symbolic_link", StringComparison.InvariantCultureIgnoreCase)||
                            arg.versionables[i].Type.Equals("SYM_LINK", StringComparison.InvariantCultureIgnoreCase) ||
                            arg.versionables[i].Type.Equals("SymbolicLink", StringComparison.InvariantCultureIgnoreCase))
                        v.versionableItemType = "symbolic_link";
                    else
                        v.versionableItemType = "folder";
                    parm.versionables[i] = v;
                }
                // ValidateInputArgs requires the seed only when a folder is among the
                // versionables. If any seed field is empty, this step returns false and the user
                // sees the incomplete message.
                if (arg.changeAccess_IncludeChildrenTrue)
                {
                    if (string.IsNullOrEmpty(arg.parentSeed_ItemID) || string.IsNullOrEmpty(arg.parentSeed_Type) ||
                        string.IsNullOrEmpty(arg.parentSeed_repoUrl))
                    {
                        return false;
                    }
                    parm.seed = new ParmsComponentSeed();
                    parm.seed.itemId = arg.parentSeed_ItemID;
                    parm.seed.itemTypeId = arg.parentSeed_Type;
                    parm.seed.repositoryUrl = arg.parentSeed_repoUrl;
                }
                ProgressMonitorUtil.CheckCancel(monitor);

                // The save goes through FilesystemClient, not ScmClient, and receives the monitor
                // directly rather than a sub-monitor.
                FilesystemClient.DefaultInstance.SetVersionablePermissions(parm, monitor);
            }
            finally
            {
                monitor.Done();
            }
            return true;
        }

        /// <summary>
        /// This method handles results of the SaveAccessOperationRun
        /// </summary>
        /// <param name="arg">the arguments object given to SaveAccessOperationRun</param>
        /// <param name="result">whether the operation was confirmed to be succesfully completed at the server</param>
        /// <param name="cancelled">whether user cancelled the operation</param>
        /// <param name="error">in case of exception - the exception</param>
        public static void SaveAccessOperationRunCompleted(ReadAccessHandlerArguments arg, bool result, Boolean cancelled, Exception error)
        {
            if (cancelled)
                return;

            if (error != null)
            {
                ExceptionHandler.Handle(SCMUILibraryResources.AccessPermissions_SettingPermissions, SCMUILibraryResources.AccessPermissions_ErrorSettingPermissions, error);
                return;
            }

            // A false result covers every early return of the save step, so one message serves
            // missing input, a missing scope and a missing seed.
            if (!result)
            {
                MessageDialog.Info(SCMUILibraryResources.AccessPermissions_SettingPermissions, SCMUILibraryResources.AccessPermissions_SetPermissionIncomplete);
                return;
            }

            // Only a confirmed save raises the read-access-changed event, with a null sender.
            ReadAccessEventsMediator.DefaultInstance.RaiseReadAccessPermissionChangedEvent(null, new EventArgs());
        }
    }
}
