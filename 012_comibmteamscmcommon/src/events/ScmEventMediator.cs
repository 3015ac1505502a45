/*
 * One shared mediator holds public events for workspaces, streams, components, editor additions,
 * change sets, sandbox folders and preferences. Callers invoke the matching On method, which
 * builds the argument object and hands it to Raise together with the event's current handler list.
 * Raise runs every subscribed handler synchronously on the caller's thread, in the order they
 * subscribed, and does nothing when none is subscribed. Apart from those handler lists the
 * mediator keeps no state. Some On methods take the sender from the caller; the others pass the
 * mediator itself.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.preferences;

namespace com.ibm.team.scm.common.events
{
    /// <summary>
    /// The process-wide mediator of SCM events: whoever changes a workspace, stream, component,
    /// change set or share raises the event here, and the views that show them listen.
    /// </summary>
    public class ScmEventMediator
    {
        /// <summary>
        /// Created once, when the type is first used. The class still has the implicit public
        /// constructor, so another instance would have its own separate listener lists and its
        /// events would not reach listeners subscribed on DefaultInstance.
        /// </summary>
        private static readonly ScmEventMediator defaultInstance = new ScmEventMediator();

        public static ScmEventMediator DefaultInstance
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// These are field-like events, so the compiler-generated add and remove accessors are
        /// thread-safe. Listeners subscribe with += and must unsubscribe with -= to stop being
        /// called.
        /// </summary>
        public event EventHandler<WorkspaceOperationEventArgs> WorkspaceCreated;
        public event EventHandler<WorkspaceOperationEventArgs> WorkspaceDeleted;
        public event EventHandler<WorkspaceOperationEventArgs> WorkspaceRenamed;
        public event EventHandler<WorkspaceOperationEventArgs> WorkspaceRefreshed;
        public event EventHandler<WorkspaceOwnerChangedEventArgs> WorkspaceOwnerChanged;
        public event EventHandler<WorkspaceRepositoryEventArgs> WorkspaceGroupRefreshed;
        public event EventHandler<EventArgs> WorkspaceGroupsRefreshed;

        public event EventHandler<StreamOperationEventArgs> StreamCreated;
        public event EventHandler<StreamOperationEventArgs> StreamDeleted;
        public event EventHandler<StreamOperationEventArgs> StreamRenamed;
        public event EventHandler<StreamOperationEventArgs> StreamRefreshed;
        public event EventHandler<StreamOwnerChangedEventArgs> StreamOwnerChanged;
        public event EventHandler<ProjectAreaOperationEventArgs> StreamsRefreshed;

        public event EventHandler<ComponentOperationEventArgs> ComponentCreated;
        public event EventHandler<ComponentOperationEventArgs> ComponentAdded;
        public event EventHandler<ComponentOperationEventArgs> ComponentDeleted;
        public event EventHandler<ComponentOperationEventArgs> ComponentRenamed;
        public event EventHandler<ChangeComponentOwnerOperationEventArgs> ComponentOwnerChanged;
        public event EventHandler<ChangeComponentAccessOperationEventArgs> ComponentAccessChanged;

        public event EventHandler<AddWorkspaceComponentsInEditorEventArgs> WorkspaceComponentsAddedInEditor;
        public event EventHandler<AddBaselinedComponentInEditorEventArgs> BaselinedComponentAddedInEditor;
        public event EventHandler<AddSnapshotInEditorEventArgs> SnapshotAddedInEditor;

        public event EventHandler<ChangeSetOperationEventArgs> ChangeSetsRefreshed;
        public event EventHandler<ChangeSetOperationEventArgs> ChangeSetsDiscarded;

        public event EventHandler<ShareDisconnectFolderEventArgs> FoldersShared;
        public event EventHandler<ShareDisconnectFolderEventArgs> FoldersDisconnected;
        public event EventHandler<ResourcesOutOfSyncEventArgs> ResourcesOutOfSync;
        public event EventHandler<ResourceUnlockEventArgs> ResourceUnlocked;

        public event EventHandler<ScmPreferencesEventArgs> ScmPreferencesChanged;

        /// <summary>
        /// Passing the event field as an argument copies the delegate reference at the moment of
        /// the call. A listener that unsubscribes after that point is therefore still invoked this
        /// once, and the null check cannot race with a removal. A handler that throws stops the
        /// handlers after it, and the exception reaches the On method's caller. The argument object
        /// has already been built even when nobody listens.
        /// </summary>
        private static void Raise<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        public void OnWorkspaceCreated(object sender, WorkspaceWorkingCopy workspace)
        {
            // Created, deleted, renamed and refreshed all use the same argument type, so a
            // listener can tell them apart only by which event it subscribed to.
            Raise(WorkspaceCreated, sender, new WorkspaceOperationEventArgs(workspace));
        }

        public void OnWorkspaceDeleted(object sender, WorkspaceWorkingCopy workspace)
        {
            Raise(WorkspaceDeleted, sender, new WorkspaceOperationEventArgs(workspace));
        }

        public void OnWorkspaceRenamed(object sender, WorkspaceWorkingCopy workspace)
        {
            Raise(WorkspaceRenamed, sender, new WorkspaceOperationEventArgs(workspace));
        }

        public void OnWorkspaceRefreshed(object sender, WorkspaceWorkingCopy workspace)
        {
            Raise(WorkspaceRefreshed, sender, new WorkspaceOperationEventArgs(workspace));
        }

        public void OnWorkspaceRefreshed(WorkspaceWorkingCopy workspace)
        {
            // Overload for callers with no sender of their own; the mediator stands in as sender.
            OnWorkspaceRefreshed(this, workspace);
        }

        public void OnWorkspaceOwnerChanged(WorkspaceWorkingCopy workspace, ContributorWorkingCopy oldOwner)
        {
            // The sender is always the mediator here. The previous owner travels in the args
            // alongside the workspace.
            Raise(WorkspaceOwnerChanged, this, new WorkspaceOwnerChangedEventArgs(workspace, oldOwner));
        }

        public void OnWorkspaceGroupRefreshed(object sender, ITeamRepository repository)
        {
            Raise(WorkspaceGroupRefreshed, sender, new WorkspaceRepositoryEventArgs(repository));
        }

        public void OnWorkspaceGroupsRefreshed(object sender)
        {
            // The event carries no data, so the shared EventArgs.Empty is passed instead of
            // allocating a new object.
            Raise(WorkspaceGroupsRefreshed, sender, EventArgs.Empty);
        }

        public void OnWorkspaceGroupsRefreshed()
        {
            OnWorkspaceGroupsRefreshed(this);
        }

        public void OnStreamCreated(object sender, StreamWorkingCopy stream)
        {
            Raise(StreamCreated, sender, new StreamOperationEventArgs(stream));
        }

        public void OnStreamCreated(object sender, StreamWorkingCopy stream, List<ComponentWorkingCopy> components)
        {
            // Same StreamCreated event as the overload above, but the components created with the
            // stream travel in the args.
            Raise(StreamCreated, sender, new StreamOperationEventArgs(stream, components));
        }

        /// <summary>
        /// One event for each stream.
        /// </summary>
        public void OnStreamDeleted(object sender, List<StreamWorkingCopy> streams)
        {
            // Raises StreamDeleted once per stream, in list order, and each event's handlers
            // finish before the next event starts. With three streams, listeners are called three
            // times. An empty list raises nothing; a null list throws NullReferenceException
            // before any event.
            foreach (StreamWorkingCopy stream in streams)
            {
                Raise(StreamDeleted, sender, new StreamOperationEventArgs(stream));
            }
        }

        public void OnStreamRenamed(object sender, StreamWorkingCopy stream)
        {
            Raise(StreamRenamed, sender, new StreamOperationEventArgs(stream));
        }

        public void OnStreamRefreshed(object sender, StreamWorkingCopy stream)
        {
            Raise(StreamRefreshed, sender, new StreamOperationEventArgs(stream));
        }

        public void OnStreamOwnerChanged(StreamWorkingCopy stream, ProjectAreaWorkingCopy oldProjectArea)
        {
            Raise(StreamOwnerChanged, this, new StreamOwnerChangedEventArgs(stream, oldProjectArea));
        }

        public void OnStreamsRefreshed(object sender, ProjectAreaWorkingCopy projectArea)
        {
            // The single project area is wrapped in a one-element list, because the argument type
            // takes a list of project areas.
            Raise(StreamsRefreshed, sender, new ProjectAreaOperationEventArgs(new List<ProjectAreaWorkingCopy> { projectArea }));
        }

        public void OnComponentCreated(object sender, ITeamRepository repository, Workspace workspace, List<ComponentWorkingCopy> components)
        {
            Raise(ComponentCreated, sender, new ComponentOperationEventArgs(repository, workspace, components));
        }

        public void OnComponentAdded(object sender, ITeamRepository repository, Workspace workspace, List<ComponentWorkingCopy> components)
        {
            Raise(ComponentAdded, sender, new ComponentOperationEventArgs(repository, workspace, components));
        }

        public void OnComponentDeleted(object sender, ITeamRepository repository, Workspace workspace, List<ComponentWorkingCopy> components)
        {
            Raise(ComponentDeleted, sender, new ComponentOperationEventArgs(repository, workspace, components));
        }

        public void OnComponentRenamed(object sender, ITeamRepository repository, Workspace workspace, List<ComponentWorkingCopy> components, bool editorContext)
        {
            // Only renames forward the editorContext flag to listeners.
            Raise(ComponentRenamed, sender, new ComponentOperationEventArgs(repository, workspace, components, editorContext));
        }

        public void OnComponentOwnerChanged(object sender, ITeamRepository repository, ComponentWorkingCopy component, string oldOwnerId, string newOwnerId, string newOwnerName, bool isContributor, string projectAreaForNewOwner)
        {
            // Shorthand for the overload below, with editorContext set to false.
            OnComponentOwnerChanged(sender, repository, component, oldOwnerId, newOwnerId, newOwnerName, isContributor, projectAreaForNewOwner, false);
        }

        public void OnComponentOwnerChanged(object sender, ITeamRepository repository, ComponentWorkingCopy component, string oldOwnerId, string newOwnerId, string newOwnerName, bool isContributor, string projectAreaForNewOwner, bool editorContext)
        {
            Raise(ComponentOwnerChanged, sender, new ChangeComponentOwnerOperationEventArgs(repository, component, oldOwnerId, newOwnerId, newOwnerName, isContributor, projectAreaForNewOwner, editorContext));
        }

        public void OnComponentAccessChanged(object sender, ITeamRepository repository, ComponentWorkingCopy component, string newVisibility, string newProjectAreaVisibility)
        {
            Raise(ComponentAccessChanged, sender, new ChangeComponentAccessOperationEventArgs(repository, component, newVisibility, newProjectAreaVisibility));
        }

        public void OnWorkspaceComponentsAddedInEditor(object sender, ITeamRepository repository, BasicWorkspaceDetails workspace, BasicWorkspaceDetails seedWorkspace, List<ComponentWorkingCopy> components, bool replace, string eventsKey)
        {
            // All parameters, replace and eventsKey included, are passed through to the args as
            // given.
            Raise(WorkspaceComponentsAddedInEditor, sender, new AddWorkspaceComponentsInEditorEventArgs(repository, workspace, seedWorkspace, components, replace, eventsKey));
        }

        public void OnBaselinedComponentAddedInEditor(object sender, string repositoryUri, BasicWorkspaceDetails workspace, BaselineDTO baseline, string componentId, string componentName, bool replace, string eventsKey)
        {
            // Unlike the other editor events, this one names the repository by its URI string, not
            // by an ITeamRepository.
            Raise(BaselinedComponentAddedInEditor, sender, new AddBaselinedComponentInEditorEventArgs(repositoryUri, workspace, baseline, componentId, componentName, replace, eventsKey));
        }

        public void OnSnapshotAddedInEditor(object sender, ITeamRepository repository, BasicWorkspaceDetails workspace, List<BaselinedComponent> components, bool replace, string eventsKey)
        {
            Raise(SnapshotAddedInEditor, sender, new AddSnapshotInEditorEventArgs(repository, workspace, components, replace, eventsKey));
        }

        public void OnChangeSetsRefreshed(object sender, string repositoryURL, List<string> changeSetIds)
        {
            // Refreshed and discarded change sets share one argument type: the repository URL plus
            // the change set ids.
            Raise(ChangeSetsRefreshed, sender, new ChangeSetOperationEventArgs(repositoryURL, changeSetIds));
        }

        public void OnChangeSetsDiscarded(object sender, string repositoryURL, List<string> changeSetIds)
        {
            Raise(ChangeSetsDiscarded, sender, new ChangeSetOperationEventArgs(repositoryURL, changeSetIds));
        }

        public void OnFoldersShared(string sandbox, List<string> folders)
        {
            // Shared and disconnected folders both use the mediator as sender and carry the
            // sandbox path with the folder list.
            Raise(FoldersShared, this, new ShareDisconnectFolderEventArgs(sandbox, folders));
        }

        public void OnFoldersDisconnected(string sandbox, List<string> folders)
        {
            Raise(FoldersDisconnected, this, new ShareDisconnectFolderEventArgs(sandbox, folders));
        }

        public void OnResourcesOutOfSync(string sandbox, IEnumerable<string> resources)
        {
            // The sender is the mediator.
            Raise(ResourcesOutOfSync, this, new ResourcesOutOfSyncEventArgs(sandbox, resources));
        }

        public void OnResourceUnlocked(object sender, ResourceUnlockEventArgs args)
        {
            // The caller builds the args. The same object reaches every listener unchanged, so any
            // changes a listener makes to it are seen by the listeners after it.
            Raise(ResourceUnlocked, sender, args);
        }

        public void OnScmPreferencesChanged(object sender, ScmPreferencesEventArgs args)
        {
            Raise(ScmPreferencesChanged, sender, args);
        }
    }
}
