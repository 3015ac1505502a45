/*
 * Gathers the properties of a file-system resource in a sandbox into an object whose values can be
 * set only from inside the class. GetResourceProperties refreshes the resource and fetches a
 * properties DTO, falling back to a plain fetch when the full fetch fails. It then hands the DTO
 * to FillInProperties, which copies fields, takes share and repository details, and, when asked to
 * compute fully, queries the flow target, lock state and deletion state. FillInProperties finally
 * resolves read access to a readable name through REST services. ShowJazzPropertiesDialog opens a
 * modal property browser over the same kind of data. Progress goes to a caller-supplied monitor,
 * split into sub-monitors.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.dto;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.service.rest;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.jazzproperties;
using com.ibm.team.scm.ui.resources;
using SystemEnvironment = System.Environment;


namespace com.ibm.team.scm.ui.itemssources
{
    /// <summary>
    /// Instances are built only through GetResourceProperties, because the constructor is private.
    /// Callers may replace UserProperties from inside the assembly.
    /// </summary>
    public class ResourcePropertyData
    {
        public string RepositoryUUID { get; private set; }
        public string RepositoryURI { get; private set; }
        public string TargetRepositoryURI { get; private set; }
        public string TargetRepositoryUUID { get; private set; }
        public string TargetWorkspaceId { get; private set; }
        public string SandboxPath { get; private set; }
        public string WorkspaceName { get; private set; }
        public string WorkspaceId { get; private set; }
        public string ComponentName { get; private set; }
        public string ComponentId { get; private set; }
        public string Path { get; private set; } 
        public string LocalFullPath { get; private set; } 
        public string FullPath { get; private set; } 
        public string RemotePath { get; private set; } 
        public string ShareName { get; private set; }  
        public string ReadAccess { get; private set; }
        public string VersionableItemType { get; private set; }
        public Property[] UserProperties { get; internal set; }
        public string ItemId { get; private set; }
        public string StateId { get; private set; }
        public bool IsShared { get; private set; }
        public bool IsIgnored { get; private set; }
        public bool IsLocal { get; private set; }
        public bool IsRemote { get; private set; }
        public bool IsDirty { get; private set; }
        public bool IsLocked { get; private set; }
        public string LockedBy { get; private set; }
        public bool IsDeleted { get; private set; }
        public SymlinkPropertyData SymlinkProperties { get; private set; }
        public FilePropertyData FileProperties { get; private set; }

        /// <summary>
        /// The blank object built here is what callers receive when the paths are missing or no DTO
        /// could be fetched.
        /// </summary>
        private ResourcePropertyData()
        {
            LockedBy = null;
            ItemId = StateId = ComponentId = ComponentName = WorkspaceId = WorkspaceName = SandboxPath = 
            RepositoryURI = Path = RemotePath = FullPath = ReadAccess = ShareName = VersionableItemType = null;
            IsShared = IsDirty = IsLocal = IsRemote = IsIgnored = IsLocked = IsDeleted = false;
            TargetWorkspaceId = RepositoryUUID = TargetRepositoryURI = TargetRepositoryUUID = null;
            LocalFullPath = null;
            UserProperties = null;
            SymlinkProperties = null;
        }

        /// <summary>
        /// The dialog is modal, so the provider is disposed only after the user closes it.
        /// </summary>
        public static void ShowJazzPropertiesDialog(string resourcePath, bool computeFully)
        {
            BasicResourceExtenderProvider provider = new BasicResourceExtenderProvider(computeFully);
            ArrayList extenders = new ArrayList();
            extenders.Add(provider.CreateExtender(resourcePath, PROPERTIES_EDIT_MODE.IN_PLACE));
            PropertyBrowserDialog dialog = new PropertyBrowserDialog(null, resourcePath, extenders);
            WPFUtil.ShowModalDialogOverridableByChildren(dialog);

            provider.Dispose();            
        }

        /// <summary>
        /// An empty result, not null, is returned for a missing path. Of the 100 work units, 20 go
        /// to the refresh and 50 to the full fetch.
        /// </summary>
        public static ResourcePropertyData GetResourceProperties(string resourcePath, string sandboxPath, bool computeFully, IProgressMonitor monitor)
        {
            ResourcePropertyData propertyData = new ResourcePropertyData();

            if (string.IsNullOrEmpty(resourcePath) || string.IsNullOrEmpty(sandboxPath))
            {
                return propertyData;
            }

            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.GettingResourceProperties, 100);
            try
            {
                ResourcePropertiesDTO dto = null;
               
                // A failure in the refresh or the full fetch is only traced. The finally block
                // then retries with the overload that takes no computeFully flag. That retry is
                // not caught here, so its exception propagates, and monitor.Done still runs in the
                // outer finally.
                try
                {
                    FilesystemClient.DefaultInstance.RefreshResource(sandboxPath, resourcePath, new SubProgressMonitor(monitor, 20));
                    dto = FilesystemClient.DefaultInstance.GetResourceProperties(sandboxPath, resourcePath, computeFully, new SubProgressMonitor(monitor, 50));
                    monitor.Worked(50);
                }
                catch (Exception e)
                {
                    RTCTrace.Exception(e);
                }
                finally
                {
                    if (dto == null)
                    {
                        dto = FilesystemClient.DefaultInstance.GetResourceProperties(sandboxPath, resourcePath, new SubProgressMonitor(monitor, 10));
                        monitor.Worked(10);
                    }
                }
                // If the fallback also returns null, the caller gets the blank object.
                if (dto != null)
                {
                    propertyData.FillInProperties(resourcePath, dto, computeFully, new SubProgressMonitor(monitor, 10));
                    monitor.Worked(10);
                }
            }
            finally
            {
                monitor.Done();
            }
            return propertyData;
        }

        /// <summary>
        /// Copies plain DTO fields first, then share details, then optional flow-target data, and
        /// finally read access. The computeFully branch depends on RepositoryURI, SandboxPath,
        /// WorkspaceId and ComponentId having been set by the share block.
        /// </summary>
        private void FillInProperties(string resourcePath, ResourcePropertiesDTO dto, bool computeFully, IProgressMonitor monitor)
        {
            if (dto == null)
            {
                return;
            }

            this.LocalFullPath = PathUtil.GetResourcePath(dto.Path.RelativePath);

            this.FullPath = dto.FullPath;

            this.VersionableItemType = dto.VersionableItemType;

            this.ItemId = dto.ItemId;

            this.StateId = dto.StateId;

            this.IsIgnored = dto.Ignored;

            this.IsDirty = dto.Dirty;

            this.IsLocal = dto.Local;

            this.IsRemote = dto.Remote;

            // UserProperties stays null, not an empty array, when the DTO has none. Otherwise each
            // key/value pair is copied into a new Property.
            if (dto.UserProperties != null && dto.UserProperties.Length > 0)
            {
                UserProperties = new Property[dto.UserProperties.Length];
                for (int i = 0; i < dto.UserProperties.Length; i++)
                {
                    UserProperties[i] = new Property();
                    UserProperties[i].Key = dto.UserProperties[i].Key;
                    UserProperties[i].Value = dto.UserProperties[i].Value;
                }
            }

            // Both wrappers are created unconditionally from the DTO's sub-objects.
            this.SymlinkProperties = new SymlinkPropertyData(dto.SymlinkProperties);

            this.FileProperties = new FilePropertyData(dto.FileProperties);

            // The share supplies both the local and the target values. The target workspace and
            // repository start equal to the share's and are replaced only if a flow target is
            // found below.
            if (dto.Share != null)
            {
                ComponentId = dto.Share.ComponentItemId;
                ShareName = ComponentName = dto.Share.ComponentName;
                WorkspaceId = dto.Share.ContextItemId;
                TargetWorkspaceId = dto.Share.ContextItemId;
                WorkspaceName = dto.Share.ContextName;
                SandboxPath = dto.Share.SandboxPath;

                RepositoryURI = FilesystemClient.DefaultInstance.GetRepositoryUrl(dto.Share.RepositoryId);
                TargetRepositoryURI = RepositoryURI;
                RepositoryUUID = dto.Share.RepositoryId;
                TargetRepositoryUUID = dto.Share.RepositoryId;

                if (dto.Share.Path != null)
                {
                    Path = PathUtil.GetResourcePath(dto.Share.Path);
                }
            }

            // A resource counts as shared only when it is also remote. For example, Shared=true
            // with Remote=false gives false.
            IsShared = dto.Shared && dto.Remote;
            // Lock state is reset here, so only a successful lock lookup in the computeFully
            // branch can report a lock.
            IsLocked = false;
            LockedBy = null;

            if (dto.RemotePath != null)
            {
                RemotePath = PathUtil.GetResourcePath(dto.RemotePath);
            }

            // If GetFlowTargetInfo returns false, the lock, deletion and target fields keep the
            // values set above.
            if (computeFully)
            {
                ITeamRepository repository = null;
                string lockedBy = null;
                string targetRepositoryUri = null;
                string targetWsItemId = null;
                string workspaceOriginUuid = null;
                String workspaceName;
                bool targetInSync = false;

                repository = TeamRepositoryClient.DefaultInstance.GetTeamRepository(this.RepositoryURI);
                if (FilesystemClient.DefaultInstance.GetFlowTargetInfo(repository, resourcePath, this.SandboxPath, this.WorkspaceId,
                                                                       this.ComponentId, out targetRepositoryUri,
                                                                       out targetInSync, out targetWsItemId, 
                                                                       out workspaceName, 
                                                                       new SubProgressMonitor(monitor, 20)))
                {
                    // Locks are looked up in the flow target's workspace, not in the local
                    // workspace.
                    if (IsResourceLocked(resourcePath, targetWsItemId, out lockedBy, repository, monitor))
                    {
                        IsLocked = true;
                        LockedBy = lockedBy;
                    }

                    // check if resource is deleted

                    IsDeleted = IsResourceDeleted(repository, resourcePath, 
                        this.SandboxPath, this.WorkspaceId, targetWsItemId, 
                        targetRepositoryUri, this.ComponentId, 
                        this.RemotePath, 
                        new SubProgressMonitor(monitor, 20));

                    // The deletion result is traced at Error level whatever its value.
                    RTCTrace.Msg(TraceLevel.Error, string.Format("Resource {0} is deleted: {1}", resourcePath, IsDeleted));

                    //  resource flows to target stream: there could be 2 remote paths
                    TargetRepositoryURI = targetRepositoryUri;
                    // Overwrites the share-derived target workspace with the one the resource
                    // flows to.
                    TargetWorkspaceId = targetWsItemId;
                    TargetRepositoryUUID = null; // can only get this from item connection later
                }
            }

            // Read access is resolved as follows: no permissions context or no access gives
            // unknown, no read context gives public, and a contributor, project area or team area
            // gives its name. A read context of any other type leaves ReadAccess null from the
            // constructor.
            if (dto.PermissionsContext == null)
            {
                this.ReadAccess = SCMUILibraryResources.VALUE_UNKNOWN;
            }
            else if (!dto.PermissionsContext.Accessible)
            {
                // this will be the case
                // 1.  if resource itself is not accessible
                this.ReadAccess = SCMUILibraryResources.VALUE_UNKNOWN;
            }
            else if (dto.PermissionsContext.ReadContext == null)
            {
                // this will be the case 
                // 1.  for remote resources which are not shares
                // 2.  workspaces are always public
                this.ReadAccess = SCMUILibraryResources.PUBLIC_SCOPE;
            }
            else if (dto.PermissionsContext.ReadContext.TypeName == "com.ibm.team.repository.Contributor")
            {
                // this is the case for resources which are both local and shared, the conributor is the local workspace owner
                String ownerId = dto.PermissionsContext.ReadContext.ItemId;
                // Looks up the owning contributor through the rich-client REST service. A name is
                // used only when exactly one contributor comes back; zero or several give unknown.
                ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(this.RepositoryURI);
                ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repo);
                IScmRichClientRestService client = manager.GetModeledRestServiceInterface<IScmRichClientRestService>();
                ParmsGetContributors parm = new ParmsGetContributors();
                parm.contributorItemIds = new string[] { ownerId };
                ScmContributorList contributorList = client.getContributors(parm, new SubProgressMonitor(monitor, 10));
                if (contributorList != null && contributorList.Contributors != null && contributorList.Contributors.Length == 1)
                {
                    this.ReadAccess = contributorList.Contributors[0].Name;
                }
                else
                {
                    this.ReadAccess = SCMUILibraryResources.VALUE_UNKNOWN;
                }
            }
            else if (dto.PermissionsContext.ReadContext.TypeName == "com.ibm.team.process.ProjectArea" ||
                     dto.PermissionsContext.ReadContext.TypeName == "com.ibm.team.process.TeamArea")
            {
                // this will be the case:
                // 1. remote resources flowed to workspaces
                // 2. remote direcories, because we always merge local directories
                //

                String readContextId = dto.PermissionsContext.ReadContext.ItemId;
                ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(this.RepositoryURI);
                ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repo);
                IScmRichClientRestService client = manager.GetModeledRestServiceInterface<IScmRichClientRestService>();

                ParmsGetProcessAreas parm = new ParmsGetProcessAreas();
                parm.processAreaItemIds = new string[]{readContextId};
                // The item name sent with the lookup matches the context type: TEAM_AREA for a
                // team area and PROJECT_AREA otherwise. Both kinds share one namespace.
                parm.processAreaItemName = (dto.PermissionsContext.ReadContext.TypeName == "com.ibm.team.process.TeamArea") ? new string[]{ScmClient.TEAM_AREA} : new string[]{ScmClient.PROJECT_AREA};
                parm.processAreaItemNamespace = new string[]{ScmClient.PROCESS_AREA_NAME_SPACE};
                ScmProcessAreaResult processResult = client.getProcessAreas2(parm, new SubProgressMonitor(monitor, 10));
                // As with contributors, only a single matching area yields a name.
                if (processResult != null && processResult.ProcessAreas != null && processResult.ProcessAreas.Length == 1)
                {
                    this.ReadAccess = processResult.ProcessAreas[0].Name;
                }
                else
                {
                    this.ReadAccess = SCMUILibraryResources.VALUE_UNKNOWN;
                }
            }
        }

        /// <summary>
        /// Treats the resource as deleted when the remote lookup finds no versionable, either a
        /// null result or a result with a null Versionable.
        /// </summary>
        private bool IsResourceDeleted(ITeamRepository repository,
                                              string resourcePath,
                                              string sandboxPath,
                                              string wsItemId,
                                              string targetWsItemId,
                                              string targetRepositoryUri,
                                              string componentItemId,
                                              string remotePath,
                                              IProgressMonitor monitor)
        {
            VersionableDTO remoteInfo = FilesystemClient.DefaultInstance.GetRemoteItemInfo(repository, resourcePath, sandboxPath, wsItemId, targetWsItemId, targetRepositoryUri, componentItemId, remotePath, new SubProgressMonitor(monitor, 5));

            return remoteInfo == null || remoteInfo.Versionable == null;     
        }

        /****
         * Using new Scm service to see if resource is locked
         ***/
        private bool IsResourceLocked(string resourcePath, string streamId, out string lockedBy,
            ITeamRepository repository,
            IProgressMonitor monitor)
        {
            // Every early false return leaves lockedBy null. A true result can carry an empty
            // lockedBy when the owner's name could not be found.
            lockedBy = null;
            // These checks come before BeginWork, so on these paths the monitor is neither started
            // nor finished.
            if (string.IsNullOrEmpty(resourcePath) || repository == null)
            {
                return false;
            }

            // This budget of 50 units is shared by the service lookup and the two REST calls
            // below.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.GettingLockInformation, 50);

            try
            {
                // create a service proxy to call rest api
                ServiceInterfaceManager manager = RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository);
                IScmRestService scmRestClient = manager.GetModeledRestServiceInterface<IScmRestService>();

                if (scmRestClient == null)
                {
                    return false;
                }
                monitor.Worked(10);

                // Without a stream id there is nothing to search, so the resource is reported
                // unlocked. The finally block still finishes the monitor.
                if (string.IsNullOrEmpty(streamId))
                {
                    return false;
                }

                // The search always uses the fixed FileItem type and namespace, whatever
                // VersionableItemType holds, and targets this item in this component on the given
                // stream.
                ParmsLockSearchCriteria parm = new ParmsLockSearchCriteria();
                parm.componentItemIds = new string[] { this.ComponentId };
                parm.streamItemIds = new string[] { streamId };
                parm.versionableItemId = new string[] { this.ItemId };
                parm.versionableItemType = new string[] { "FileItem" };
                parm.versionableItemTypeNamespace = new string[] { "com.ibm.team.filesystem" };
                
                WorkspaceLocks[] workspaceLocks = null;
                try
                {
                    // A failed query is only traced, and it then counts as no locks, giving false.
                    workspaceLocks = scmRestClient.getFindLocks(parm, new SubProgressMonitor(monitor, 10));
                    monitor.Worked(10);
                }
                catch (Exception e)
                {
                    RTCTrace.Exception(e);
                }


               
                if (workspaceLocks == null || workspaceLocks.Length <= 0)
                {
                    return false;
                }

                // From this point a lock exists. An empty string marks "locked, owner unknown", as
                // opposed to null for "not locked".
                lockedBy = string.Empty;
                IScmRichClientRestService richClient = manager.GetModeledRestServiceInterface<IScmRichClientRestService>();
                if (richClient == null)
                {
                    return true;
                }

                // get the contributor
                ScmContributorList ret = null;

                try
                {
                    // Only the first contributor of the first component lock of the first
                    // workspace lock is looked up. An empty nested array throws inside this try,
                    // which ends up as a lock with an unknown owner.
                    ret = richClient.getContributors(new ParmsGetContributors()
                                                        {
                                                            contributorItemIds =
                                                                new string[]
                                                                    {
                                                                        workspaceLocks[0].ComponentLocks[0].
                                                                            ContributorLocks[0].Contributor.ItemId
                                                                    }
                                                        },
                                                    new SubProgressMonitor(monitor, 10));
                }
                catch (Exception e)
                {
                    RTCTrace.Exception(e);
                    ret = null;
                }
                
                if (ret == null || ret.Contributors == null || ret.Contributors.Length <= 0)
                {
                    return true;
                }

                // The first returned contributor's name is used as the lock owner.
                lockedBy = ret.Contributors[0].Name;
            }
            finally
            {
                monitor.Done();
            }
            return true;
        }

        
    }

}
