using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.editors;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.editors.workspace
{
    /// <summary>
    /// What the workspace (or stream) editor shows and edits: the workspace as fetched (name,
    /// description, owner, visibility, components, flow targets), the lists its controls bind
    /// to, and the edits not yet saved.
    /// </summary>
    public class WorkspaceEditorData
    {
        /// <summary>
        /// A new workspace or stream, not yet in a repository.
        /// </summary>
        public WorkspaceEditorData(bool isStream)
        {
            IsStream = isStream;
            ComponentListSource = new WorkerThreadObservableCollection<ListBox_ComponentDetailItem>();
            FlowTargetListSource = new WorkerThreadObservableCollection<ListBox_FlowTargetDetailItem>();
            StreamVisibilityListSource = new WorkerThreadObservableCollection<ComboBox_StreamVisibilitySourceItem>();
            RepositoryListSource = new WorkerThreadObservableCollection<ComboBox_RepositorySourceItem>();
            ExistingComponents = new List<ComponentWorkingCopy>();
            ExistingFlowTargets = new List<FlowTargetWorkingCopy>();
            ComponentOwners = new Dictionary<string, ComponentOwnerWorkingCopy>();
            ClearChanges();
        }

        /// <summary>
        /// The workspace or stream with this item id in the repository.
        /// </summary>
        public WorkspaceEditorData(ITeamRepository repository, string workspaceId, string workspaceName, bool isStream)
            : this(isStream)
        {
            Repository = repository;
            WorkspaceId = workspaceId;
            WorkspaceName = workspaceName;
        }

        public ITeamRepository Repository { get; set; }

        /// <summary>The repository that a new stream starts in (the one it was created from).</summary>
        public ITeamRepository InitialRepositoryForNewStream { get; set; }

        public com.ibm.team.scm.Workspace Workspace { get; set; }

        public WorkspaceDetailsDTO WorkspaceDetails { get; set; }

        public string WorkspaceId { get; set; }

        public string WorkspaceName { get; set; }

        public string Description { get; set; }

        public bool IsStream { get; set; }

        /// <summary>The owner's name as shown; OWNER_NONE when there is none.</summary>
        public string Owner { get; set; }

        /// <summary>The owner when the editor was opened or last saved.</summary>
        public object OldOwner { get; set; }

        public bool OwnerChanged { get; set; }

        public ContributorWorkingCopy OwningContributor { get; set; }

        public ProjectAreaWorkingCopy OwningProjectArea { get; set; }

        public TeamAreaWorkingCopy OwningTeamArea { get; set; }

        /// <summary>A workspace's read access (VisibilityData scope) and the project area it defers to.</summary>
        public string WorkspaceVisibility { get; set; }

        public string ProjectAreaScope { get; set; }

        /// <summary>A stream's read access: its project area's or its team area's.</summary>
        public string StreamVisibility { get; set; }

        public int SelectedStreamVisibilityIndex { get; set; }

        public bool VisibilityChanged { get; set; }

        public bool LoadCheckBoxEnabled { get; set; }

        public WorkerThreadObservableCollection<ComboBox_RepositorySourceItem> RepositoryListSource { get; private set; }

        public WorkerThreadObservableCollection<ComboBox_StreamVisibilitySourceItem> StreamVisibilityListSource { get; private set; }

        public WorkerThreadObservableCollection<ListBox_ComponentDetailItem> ComponentListSource { get; private set; }

        public WorkerThreadObservableCollection<ListBox_FlowTargetDetailItem> FlowTargetListSource { get; private set; }

        /// <summary>The components and flow targets as fetched from the repository.</summary>
        public List<ComponentWorkingCopy> ExistingComponents { get; private set; }

        public List<FlowTargetWorkingCopy> ExistingFlowTargets { get; private set; }

        /// <summary>The owners of the components, by owner item id.</summary>
        public Dictionary<string, ComponentOwnerWorkingCopy> ComponentOwners { get; private set; }

        public ComponentEditChanges ComponentChanges { get; private set; }

        public FlowTargetEditChanges FlowTargetChanges { get; private set; }

        /// <summary>
        /// Drops the edits not yet saved.
        /// </summary>
        public void ClearChanges()
        {
            ComponentChanges = new ComponentEditChanges();
            FlowTargetChanges = new FlowTargetEditChanges();
            OwnerChanged = false;
            VisibilityChanged = false;
        }

        /// <summary>
        /// Lists the fetched components, each with its owner from ComponentOwners.
        /// </summary>
        public void FillInComponentDetails()
        {
            ComponentListSource.Clear();
            foreach (ComponentWorkingCopy component in ExistingComponents)
            {
                ComponentOwnerWorkingCopy owner;
                if (component.OwnerId != null && ComponentOwners.TryGetValue(component.OwnerId, out owner))
                {
                    component.Owner = owner;
                }
                WorkspaceEditorUtil.InsertComponentByName(ComponentListSource, new ListBox_ComponentDetailItem(component, component.LongDisplayName));
            }
        }

        /// <summary>
        /// Lists the fetched flow targets.
        /// </summary>
        public void UpdateFlowTargetDetails()
        {
            FlowTargetListSource.Clear();
            foreach (FlowTargetWorkingCopy target in ExistingFlowTargets)
            {
                WorkspaceEditorUtil.InsertFlowTargetByName(FlowTargetListSource, new ListBox_FlowTargetDetailItem(target));
            }
        }

        /// <summary>
        /// Shows the flow target again after its scope or flags changed.
        /// </summary>
        public void UpdateFlowTargetDetailsForTarget(FlowTargetWorkingCopy target)
        {
            foreach (ListBox_FlowTargetDetailItem item in FlowTargetListSource.Where(i => i.Handle.ItemId == target.ItemId).ToList())
            {
                item.Name = target.DisplayName;
            }
        }

        public bool IsExistingComponent(ListBox_ComponentDetailItem item)
        {
            return item != null && item.ComponentId != null && ExistingComponents.Any(c => c.ItemId == item.ComponentId);
        }

        public bool IsExistingFlowTarget(ListBox_FlowTargetDetailItem item)
        {
            return item != null && IsExistingFlowTarget(item.Handle);
        }

        private bool IsExistingFlowTarget(FlowTargetWorkingCopy target)
        {
            return target != null && ExistingFlowTargets.Any(t => t.ItemId == target.ItemId);
        }

        /// <summary>
        /// The components of another workspace that the add-component wizard chose.
        /// </summary>
        public void AddWorkspaceComponents(List<ComponentWorkingCopy> components)
        {
            foreach (ComponentWorkingCopy component in components)
            {
                ComponentChanges.ComponentsToBeAddedFromAnotherWorkspace.Add(component);
            }
        }

        public void AddBaselinedComponents(List<BaselinedComponent> components)
        {
            ComponentChanges.BaselinedComponentsToBeAdded.AddRange(components);
        }

        public void AddFlowTarget(FlowTargetWorkingCopy target)
        {
            FlowTargetChanges.FlowTargetsToRemove.RemoveAll(t => t.ItemId == target.ItemId);
            FlowTargetChanges.FlowTargetScopeChanges.Add(target);
        }

        /// <summary>
        /// Adds the change to the list, replacing an earlier change of the same component.
        /// </summary>
        public void AddToChangeOwnerList(List<ComponentOwnerChange> changes, ComponentOwnerChange change)
        {
            changes.RemoveAll(c => c.Component.ItemId == change.Component.ItemId);
            changes.Add(change);
        }

        public void AddToRenamedList(List<ComponentWorkingCopy> renamed, ComponentWorkingCopy component)
        {
            if (!renamed.Contains(component))
            {
                renamed.Add(component);
            }
        }

        /// <summary>
        /// Removes components of the repository from the workspace: the ones added in this
        /// editor are just dropped, the others are deleted on save.
        /// </summary>
        public void RemoveComponentsExistingInRepository(List<string> componentItemIds)
        {
            foreach (string componentItemId in componentItemIds)
            {
                int added = ComponentChanges.ComponentsToBeAddedFromAnotherWorkspace.RemoveAll(c => c.ItemId == componentItemId)
                    + ComponentChanges.BaselinedComponentsToBeAdded.RemoveAll(b => b.ComponentId == componentItemId);
                ComponentWorkingCopy existing = ExistingComponents.FirstOrDefault(c => c.ItemId == componentItemId);
                if (added == 0 && existing != null && !ComponentChanges.ComponentsToBeDeleted.Contains(existing))
                {
                    ComponentChanges.ComponentsToBeDeleted.Add(existing);
                }
                ComponentChanges.RenamedComponents.RemoveAll(c => c.ItemId == componentItemId);
                ComponentChanges.ComponentsThatChangedOwner.RemoveAll(c => c.Component.ItemId == componentItemId);
            }
        }

        /// <summary>
        /// Drops components that this editor was to create.
        /// </summary>
        public void RemoveNewComponents(List<string> componentNames)
        {
            ComponentChanges.NewComponents.RemoveAll(componentNames.Contains);
        }

        public void RemoveFlowTargetsFromEditorDataContext(List<FlowTargetWorkingCopy> targets)
        {
            foreach (FlowTargetWorkingCopy target in targets)
            {
                FlowTargetChanges.FlowTargetScopeChanges.RemoveAll(t => t.ItemId == target.ItemId);
                if (IsExistingFlowTarget(target) && !FlowTargetChanges.FlowTargetsToRemove.Any(t => t.ItemId == target.ItemId))
                {
                    FlowTargetChanges.FlowTargetsToRemove.Add(target);
                }
                if (FlowTargetChanges.NewCurrentFlowTarget != null && FlowTargetChanges.NewCurrentFlowTarget.ItemId == target.ItemId)
                {
                    FlowTargetChanges.NewCurrentFlowTarget = null;
                }
                if (FlowTargetChanges.NewDefaultFlowTarget != null && FlowTargetChanges.NewDefaultFlowTarget.ItemId == target.ItemId)
                {
                    FlowTargetChanges.NewDefaultFlowTarget = null;
                }
            }
        }
    }

    /// <summary>
    /// The area a stream's read access is limited to: its project area or its team area.
    /// </summary>
    public class VisibilityProcessArea
    {
        public VisibilityProcessArea(ProjectAreaWorkingCopy projectArea)
        {
            ProjectArea = projectArea;
            IsProjectArea = true;
            Name = projectArea.DTO.Name;
            ItemId = projectArea.DTO.ItemId;
        }

        public VisibilityProcessArea(TeamAreaWorkingCopy teamArea)
        {
            TeamArea = teamArea;
            Name = teamArea.Name;
            ItemId = teamArea.ItemId;
        }

        public bool IsProjectArea { get; private set; }

        public ProjectAreaWorkingCopy ProjectArea { get; private set; }

        public TeamAreaWorkingCopy TeamArea { get; private set; }

        public string Name { get; private set; }

        public string ItemId { get; private set; }
    }

    /// <summary>
    /// An entry of the stream editor's read access list.
    /// </summary>
    public class ComboBox_StreamVisibilitySourceItem
    {
        public ComboBox_StreamVisibilitySourceItem(ProjectAreaWorkingCopy projectArea)
        {
            Handle = new VisibilityProcessArea(projectArea);
        }

        public ComboBox_StreamVisibilitySourceItem(TeamAreaWorkingCopy teamArea)
        {
            Handle = new VisibilityProcessArea(teamArea);
        }

        public VisibilityProcessArea Handle { get; private set; }

        public string Name { get { return Handle.Name; } }

        public override string ToString()
        {
            return Name;
        }
    }
}
