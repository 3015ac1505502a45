using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.build.data;
using com.ibm.team.build.menucontributions;
using com.ibm.team.build.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.process.ui.events;
using com.ibm.team.process.ui.internalimpl;
using com.ibm.team.repository.common;

namespace com.ibm.team.build.teamartifact
{
    /// <summary>
    /// Contributes the "Builds" node (its engines and definitions) to each project area of the
    /// team artifacts view, and the context menus of the definitions and of the folders.
    /// </summary>
    internal class BuildTeamArtifactsContributions
    {
        /// <summary>
        /// One data provider per project area, made on its first expansion and dropped when the
        /// project area is disconnected or logged out.
        /// </summary>
        private readonly Dictionary<ProjectAreaWorkingCopy, BuildTreeViewDataProvider> buildDataProviders =
            new Dictionary<ProjectAreaWorkingCopy, BuildTreeViewDataProvider>();

        /// <summary>
        /// The menu of each kind of build node that has one.
        /// </summary>
        private readonly Dictionary<BuildTreeItemType, IBuildItemContributions> menus = new Dictionary<BuildTreeItemType, IBuildItemContributions>
        {
            { BuildTreeItemType.BUILD_DEFINITION, new BuildDefinitionInternalMenuContribution() },
            { BuildTreeItemType.BUILD_DEFINITIONS_FOLDER, new BuildDefinitonFolderMenuContribution() },
        };

        internal BuildTeamArtifactsContributions()
        {
            ProcessUIEventMediator.DefaultInstance.ProjectAreaNodeExpanded += TeamArtifacts_ProjectAreaNodeExpanded;
            ProcessUIEventMediator.DefaultInstance.ContextMenuOpening += TeamArtifacts_ContextMenuOpening;
            ProcessEventMediator.DefaultInstance.ProjectAreaDisconnected += ProjectArea_Removed;
            ProcessEventMediator.DefaultInstance.ProjectAreaLoggedOut += ProjectArea_Removed;
        }

        /// <summary>
        /// The builds folder of the expanded project area, while its repository is logged in; the
        /// same node is given again on later expansions until the project area is disconnected
        /// or logged out.
        /// </summary>
        private List<TreeItem> TeamArtifacts_ProjectAreaNodeExpanded(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> children = new List<TreeItem>();
            monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResources.FetchingBuildData, 1);
            try
            {
                ProjectAreaWorkingCopy projectArea = parent is TATreeItem ? parent.Handle as ProjectAreaWorkingCopy : null;
                if (projectArea == null || projectArea.Parent == null || projectArea.Parent.State != TeamRepositoryState.STATE_LOGGED_IN)
                {
                    return children;
                }
                lock (buildDataProviders)
                {
                    BuildTreeViewDataProvider provider;
                    if (!buildDataProviders.TryGetValue(projectArea, out provider))
                    {
                        provider = new BuildTreeViewDataProvider(projectArea);
                        buildDataProviders[projectArea] = provider;
                    }
                    if (provider.BuildContributions == null)
                    {
                        TreeItem builds = provider.GetRootItem(BuildUIResources.Builds, BuildTreeItemType.BUILDS_FOLDER);
                        builds.Parent = parent;
                        provider.BuildContributions = new List<TreeItem> { builds };
                    }
                    children.AddRange(provider.BuildContributions);
                }
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
            return children;
        }

        private void TeamArtifacts_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            CustomTreeView tree = e.Source as CustomTreeView;
            BuildTreeViewItem item = tree != null && tree.GetSelectedItems().Count == 1 ? tree.SelectedItem as BuildTreeViewItem : null;
            IBuildItemContributions menu;
            if (item != null && menus.TryGetValue(item.Type, out menu))
            {
                menu.AddContextMenu(e, tree, item.Handle);
            }
        }

        private void ProjectArea_Removed(object sender, ProjectAreaOperationEventArgs e)
        {
            lock (buildDataProviders)
            {
                foreach (ProjectAreaWorkingCopy projectArea in e.GetProjectAreas() ?? new List<ProjectAreaWorkingCopy>())
                {
                    buildDataProviders.Remove(projectArea);
                }
            }
        }
    }
}
