using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.common.editors;

namespace com.ibm.team.scm.ui.wizards.newrepositoryworkspace
{
    /// <summary>
    /// What the pages of the new repository workspace wizard fill in.
    /// </summary>
    public class NewWorkspaceWizardData
    {
        /// <summary>The repository where the new workspace is created.</summary>
        public ITeamRepository MyRepository { get; set; }

        /// <summary>The repository of the stream that the workspace flows to.</summary>
        public ITeamRepository TargetRepository { get; set; }

        /// <summary>The stream whose components the workspace starts with and flows to; none for an empty workspace.</summary>
        public StreamWorkingCopy SeedStream { get; set; }

        /// <summary>The workspace that the new one duplicates (its components and flow targets).</summary>
        public WorkspaceWorkingCopy SeedWorkspace { get; set; }

        /// <summary>The baselines (of a snapshot) that the new workspace starts with.</summary>
        public List<string> SeedBaselineItemIds { get; set; }

        public string WorkspaceName { get; set; }

        public string WorkspaceDescription { get; set; }

        /// <summary>True when the first page (the choice of a stream) is shown.</summary>
        public bool ShowWorkspaceSourcePage { get; set; }

        /// <summary>The workspace created, once the wizard has run.</summary>
        public WorkspaceWorkingCopy NewWorkspace { get; set; }

        /// <summary>
        /// Creates the workspace that the data describes in its repository: with the seed's
        /// components (a stream's or a workspace's, or the snapshot's baselines) and, from a
        /// stream, flowing to that stream.
        /// </summary>
        public WorkspaceWorkingCopy CreateWorkspace(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.CREATE_NEW_WORKSPACE_MESSAGE, 100);
            try
            {
                FilesystemClient client = FilesystemClient.DefaultInstance;
                ComponentEditChanges componentChanges = new ComponentEditChanges();
                FlowTargetEditChanges flowTargetChanges = new FlowTargetEditChanges();
                com.ibm.team.scm.Workspace seed = null;
                ITeamRepository seedRepository = null;
                if (SeedStream != null)
                {
                    seed = SeedStream.DTO;
                    seedRepository = TargetRepository ?? SeedStream.Repository;
                    FlowTargetWorkingCopy target = new FlowTargetWorkingCopy(seedRepository.ConnectionInfo.RepositoryURI, seed.ItemId, seed.Name, null, true, true);
                    target.IsStream = true;
                    flowTargetChanges.FlowTargetScopeChanges.Add(target);
                    flowTargetChanges.NewDefaultFlowTarget = target;
                    flowTargetChanges.NewCurrentFlowTarget = target;
                    flowTargetChanges.FlowTargetChangesPresent = true;
                }
                else if (SeedWorkspace != null)
                {
                    seed = SeedWorkspace.DTO;
                    seedRepository = SeedWorkspace.Parent;
                }
                if (seed != null)
                {
                    List<WorkspaceComponentDTO> components = client.GetComponentsForWorkspace(seedRepository, seed.ItemId, new SubProgressMonitor(monitor, 30));
                    componentChanges.ComponentsToBeAddedFromAnotherWorkspace.AddRange(
                        client.CreateComponentWorkingCopyList(seedRepository, seed, components.ToArray()));
                }
                else if (SeedBaselineItemIds != null && SeedBaselineItemIds.Count > 0)
                {
                    GetBaselinesDTO baselines = client.GetBaselines(MyRepository, SeedBaselineItemIds, new SubProgressMonitor(monitor, 30));
                    foreach (BaselineDTO baseline in baselines.BaselinesInRepository ?? new BaselineDTO[0])
                    {
                        componentChanges.BaselinedComponentsToBeAdded.Add(new BaselinedComponent(baseline, baseline.ComponentItemId, null));
                    }
                }
                componentChanges.ComponentChangesPresent = componentChanges.ComponentsToBeAddedFromAnotherWorkspace.Count > 0
                    || componentChanges.BaselinedComponentsToBeAdded.Count > 0;

                WorkspaceDetailsDTO details = client.SaveChangesToWorkspace(MyRepository, null, WorkspaceName, WorkspaceDescription, false,
                    null, null, null, null, componentChanges, null, flowTargetChanges, new SubProgressMonitor(monitor, 60));
                if (details == null)
                {
                    return null;
                }
                com.ibm.team.scm.Workspace created = new com.ibm.team.scm.Workspace { ItemId = details.ItemId, Name = details.Name, Stream = details.Stream, Owner = details.Owner };
                WorkspaceWorkingCopy workspace = new WorkspaceWorkingCopy(MyRepository, created);
                WorkspaceRegistry.DefaultInstance.AddNewWorkspace(workspace,
                    client.CreateComponentWorkingCopyList(MyRepository, created, details.Components ?? new WorkspaceComponentDTO[0]));
                return workspace;
            }
            finally
            {
                monitor.Done();
            }
        }
    }

    /// <summary>
    /// Creates a repository workspace: empty or from a stream (first page), named on the second
    /// page; or as a duplicate of a workspace, or from the baselines of a snapshot.
    /// </summary>
    public class NewRepositoryWorkspaceWizardController : WizardControllerWithOperationRunner
    {
        private readonly NewWorkspaceWizardData data;

        public NewRepositoryWorkspaceWizardController(DependencyObject parent)
            : this(parent, new NewWorkspaceWizardData { ShowWorkspaceSourcePage = true })
        {
        }

        public NewRepositoryWorkspaceWizardController(DependencyObject parent, StreamWorkingCopy stream)
            : this(parent, new NewWorkspaceWizardData { SeedStream = stream, MyRepository = stream.Repository, TargetRepository = stream.Repository })
        {
        }

        public NewRepositoryWorkspaceWizardController(DependencyObject parent, WorkspaceWorkingCopy workspace)
            : this(parent, new NewWorkspaceWizardData
            {
                SeedWorkspace = workspace,
                MyRepository = workspace.Parent,
                WorkspaceName = String.Format(SCMUILibraryResources.DUPLICATE_OF, workspace.DTO.Name)
            })
        {
        }

        public NewRepositoryWorkspaceWizardController(DependencyObject parent, ITeamRepository repository, List<string> baselineItemIds)
            : this(parent, new NewWorkspaceWizardData { MyRepository = repository, SeedBaselineItemIds = baselineItemIds })
        {
        }

        private NewRepositoryWorkspaceWizardController(DependencyObject parent, NewWorkspaceWizardData data)
            : base(parent, SCMUILibraryResources.CREATE_NEW_WORKSPACE_TITLE)
        {
            this.data = data;
            WizardData = data;
        }

        public override Page CreateFirstPage()
        {
            return data.ShowWorkspaceSourcePage ? new NewRepositoryWorkspace_Page1(this) : new NewRepositoryWorkspace_Page2(this);
        }

        public override Page CreateNextPage(Page currentPage)
        {
            return currentPage is NewRepositoryWorkspace_Page1 ? new NewRepositoryWorkspace_Page2(this) : null;
        }

        protected override object RunOperation(object arg, IProgressMonitor monitor)
        {
            data.NewWorkspace = data.CreateWorkspace(monitor);
            return data.NewWorkspace;
        }

        protected override void RunCompleted(object arg, object result, bool isCancelled, Exception error)
        {
            base.RunCompleted(arg, result, isCancelled, error);
            if (!isCancelled && error == null && data.NewWorkspace != null)
            {
                ScmEventMediator.DefaultInstance.OnWorkspaceCreated(this, data.NewWorkspace);
            }
        }

        /// <summary>
        /// A workspace holding the components at the baselines of the snapshot (010: a new
        /// workspace from a build's snapshot).
        /// </summary>
        public NewRepositoryWorkspaceWizardController(DependencyObject parent, ITeamRepository repository, com.ibm.team.scm.BaselineSet snapshot)
            : this(parent, repository, new List<string>(snapshot.BaselineItemIds ?? new string[0]))
        {
        }
    }
}
