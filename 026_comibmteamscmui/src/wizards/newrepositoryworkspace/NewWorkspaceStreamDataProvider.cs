/*
 * Builds a lazily filled tree of project areas and their streams for a new-workspace wizard.
 * Refresh clears the collection and adds one top-level item for each project area the repository
 * is connected to. Each of those items holds a placeholder child. PopulateChildrenStreams takes
 * such an item, reads the project area back from its handle, and returns one stream item for each
 * stream the workspace registry lists. Every item records its kind in Type, which also picks its
 * icon.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.client.registry;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.wizards.newrepositoryworkspace
{
    /// <summary>
    /// The kind of a tree node. IconOf maps it to an icon, so a new kind also needs a case there.
    /// </summary>
    public enum NewRepoWSTreeItemType
    {
        PROJECTAREA,
        STREAM,
        COMPONENT
    }

    /// <summary>
    /// A node of the new workspace wizard's tree: a project area, one of its streams (the seed
    /// of the new workspace) or a component.
    /// </summary>
    public class NewRepoWSTreeItem : TreeItem
    {
        public NewRepoWSTreeItem(string name, NewRepoWSTreeItemType type, TreeItem parent)
            : this(name, type, parent, null)
        {
        }

        /// <summary>
        /// The handle is the repository object the node stands for: Refresh passes the project
        /// area, and PopulateChildrenStreams passes the stream.
        /// </summary>
        public NewRepoWSTreeItem(string name, NewRepoWSTreeItemType type, TreeItem parent, object handle)
            : base(name, SCMImageCollection.GetImageUri(IconOf(type)), parent, handle)
        {
            Type = type;
        }

        public NewRepoWSTreeItemType Type { get; private set; }

        private static string IconOf(NewRepoWSTreeItemType type)
        {
            switch (type)
            {
                case NewRepoWSTreeItemType.PROJECTAREA: return "projectarea_obj.gif";
                case NewRepoWSTreeItemType.STREAM: return "stream_obj.gif";
                // COMPONENT, and any value without its own case, gets the component icon.
                default: return "compont_unld_obj.gif";
            }
        }
    }

    /// <summary>
    /// The tree of the new workspace wizard: the project areas that the repository connection
    /// is connected to, each expanding into its streams.
    /// </summary>
    public class NewWorkspaceStreamDataProvider : WorkerThreadObservableCollection<TreeItem>
    {
        public static string NO_STREAMS { get { return SCMUILibraryResources.ResourceManager.GetString("NO_STREAMS"); } }

        /// <summary>
        /// Lists the project areas again; connectedToProjectAreas tells whether there are any.
        /// </summary>
        public void Refresh(ITeamRepository repository, out bool connectedToProjectAreas, IProgressMonitor monitor)
        {
            // Clearing first keeps repeated refreshes from duplicating the project areas.
            Clear();
            // A null repository gives an empty list, so connectedToProjectAreas is false and the
            // tree stays empty.
            List<ProjectAreaWorkingCopy> projectAreas = repository == null ? new List<ProjectAreaWorkingCopy>()
                : ProcessClient.DefaultInstance.GetConnectedProjectAreas(repository);
            connectedToProjectAreas = projectAreas.Count > 0;
            foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
            {
                NewRepoWSTreeItem item = new NewRepoWSTreeItem(projectArea.DTO.Name, NewRepoWSTreeItemType.PROJECTAREA, null, projectArea);
                // The placeholder gives the item a child before any streams are read.
                item.Add(new UnresolvedChildrenPlaceholderItem(item));
                Add(item);
            }
        }

        public List<TreeItem> PopulateChildrenStreams(NewRepoWSTreeItem projectAreaItem, IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();
            // Any handle that is not a project area, such as a stream item's, yields an empty
            // list.
            ProjectAreaWorkingCopy projectArea = projectAreaItem.Handle as ProjectAreaWorkingCopy;
            if (projectArea == null)
            {
                return children;
            }
            foreach (StreamWorkingCopy stream in WorkspaceRegistry.DefaultInstance.GetStreamsInProjectArea(projectArea, monitor))
            {
                // Each stream item gets projectAreaItem as its parent, but the list is returned to
                // the caller rather than added to that item here.
                children.Add(new NewRepoWSTreeItem(stream.DTO.Name, NewRepoWSTreeItemType.STREAM, projectAreaItem, stream));
            }
            return children;
        }
    }
}
