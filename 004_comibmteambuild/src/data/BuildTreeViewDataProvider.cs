/*
 * Builds the nodes of a build tree for one project area. GetRootItem creates a node of the
 * requested type and, for folder types, adds its children: the builds folder gets an engines
 * folder and a definitions folder. Each of those gets a placeholder child whose ChildrenProviders
 * delegate fetches the real children later. The two provider methods ask BuildClient for the
 * project area's engines or definitions, keep those from the connection's repository, sort them
 * and report progress in 25, 50 and 25 unit steps. BuildContributions is only ever set to null in
 * this class.
 */
using System.Collections.Generic;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.resources;
using com.ibm.team.build.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.process.common;

namespace com.ibm.team.build.data
{

    public class BuildTreeViewDataProvider
    {
        /// <summary>
        /// May be null, which ProjectAreaUUID allows for; the child providers do not use this field
        /// and instead look the project area up from the tree node they are given.
        /// </summary>
        private readonly ProjectAreaWorkingCopy projectArea;

        public List<TreeItem> BuildContributions { get; set; }

        public BuildTreeViewDataProvider(ProjectAreaWorkingCopy projectArea)
        {
            this.projectArea = projectArea;
            BuildContributions = null;
        }

        public string ProjectAreaUUID
        {
            get { return projectArea == null ? null : projectArea.DTO.ItemId; }
        }


        /// <summary>
        /// Returns null for any type not listed in the switch. Folder types recurse: BUILDS_FOLDER
        /// calls AddBuildFolderItemChildren, which calls back here for the engines and definitions
        /// folders. Their only children are placeholders, so the recursion stops after two levels.
        /// </summary>
        public BuildTreeViewItem GetRootItem(string name, BuildTreeItemType type)
        {
            BuildTreeViewItem item = null;

            switch (type)
            {
                case BuildTreeItemType.BUILDS_FOLDER:
                    item = new BuildTreeViewItem(name, type, null);
                    AddBuildFolderItemChildren(item);
                    break;
                case BuildTreeItemType.BUILD_ENGINES_FOLDER:
                    item = new BuildTreeViewItem(name, type, null);
                    AddBuildEngineFolderItemChildren(item);
                    break;
                case BuildTreeItemType.BUILD_DEFINITIONS_FOLDER:
                    item = new BuildTreeViewItem(name, type, null);
                    AddBuildDefinitionFolderItemChildren(item);
                    break;
                case BuildTreeItemType.BUILD_QUEUE:
                case BuildTreeItemType.BUILD_ENGINE:
                case BuildTreeItemType.BUILD_DEFINITION:
                    item = new BuildTreeViewItem(name, type, null);
                    break;
            }

            return item;
        }

        public void AddBuildFolderItemChildren(TreeItem rootItem)
        {
            TreeItem engines = GetRootItem(BuildUIResources.BuildEngines, BuildTreeItemType.BUILD_ENGINES_FOLDER);
            engines.Parent = rootItem;
            rootItem.Add(engines);

            TreeItem defs = GetRootItem(BuildUIResources.BuildDefinitions, BuildTreeItemType.BUILD_DEFINITIONS_FOLDER);
            defs.Parent = rootItem;
            rootItem.Add(defs);
        }

        public void AddBuildDefinitionFolderItemChildren(TreeItem rootItem)
        {
            // The placeholder holds back the server query until the provider registered on the
            // next line is run with a progress monitor.
            UnresolvedChildrenPlaceholderItem item = new UnresolvedChildrenPlaceholderItem(rootItem);
            item.ChildrenProviders += BuildDefiniton_ChildrenProviders;
            rootItem.Add(item);
        }

        public void AddBuildEngineFolderItemChildren(TreeItem rootItem)
        {
            UnresolvedChildrenPlaceholderItem item = new UnresolvedChildrenPlaceholderItem(rootItem);
            item.ChildrenProviders += BuildEngine_ChildrenProviders;
            rootItem.Add(item);
        }

        /// <summary>
        /// Runs when the definitions placeholder is resolved. The 25, 50 and 25 work units add up
        /// to the 100 passed to BeginWork, and the finally block calls Done even when the fetch
        /// throws.
        /// </summary>
        private List<TreeItem> BuildDefiniton_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResources.FetchingBuildData, 100);
                monitor.Worked(25);

                ProjectAreaWorkingCopy projectArea = BuildUtil.GetProjectArea(parent);

                var defs = BuildClient.DefaultInstance.GetDefinitionsWithReducedProfile(projectArea.Parent, projectArea.DTO.ItemId);
                monitor.Worked(50);
                var treeItems = new List<BuildTreeViewItem>(1);
                if (defs != null)
                {
                    foreach (var def in defs)
                    {
                        // Only definitions whose RepositoryURL equals the connection's repository
                        // URI become nodes; any others in the result are skipped.
                        if (def.RepositoryURL.Equals(projectArea.Parent.ConnectionInfo.RepositoryURI))
                        {
                            // The node is named by the definition Id and keeps the definition
                            // object as its Handle; the definition context menu checks Handle for
                            // a BuildDefinitionWrapper.
                            BuildTreeViewItem treeItem = GetRootItem(def.Id,
                                                                     BuildTreeItemType.BUILD_DEFINITION);
                            treeItem.Parent = parent;
                            treeItem.Handle = def;
                            treeItems.Add(treeItem);

                            treeItem.Icon = BuildUtil.GetDefinitionIcon(def.LastStatus);
                        }
                    }
                }
                treeItems.Sort(new BuildTreeItemsComparator());
                // A List<BuildTreeViewItem> cannot be used as a List<TreeItem>, so the sorted
                // nodes are copied into a new list of the base type.
                List<TreeItem> retItems = new List<TreeItem>(treeItems.Count);
                retItems.AddRange(treeItems.ToArray());
                monitor.Worked(25);
                return retItems;
            }
            finally
            {
                monitor.Done();
            }
        }


        /// <summary>
        /// Runs when the engines placeholder is resolved and splits progress the same way as the
        /// definitions provider. A null or empty engine list still returns one node, the build
        /// queue.
        /// </summary>
        private List<TreeItem> BuildEngine_ChildrenProviders(TreeItem parent, IProgressMonitor monitor)
        {
            try
            {
                monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResources.FetchingBuildData, 100);
                monitor.Worked(25);

                ProjectAreaWorkingCopy projectArea = BuildUtil.GetProjectArea(parent);

                var engines = BuildClient.DefaultInstance.GetEngines(projectArea.Parent, projectArea.DTO.ItemId);
                monitor.Worked(50);
                var treeItems = new List<BuildTreeViewItem>(1);

                if (engines != null)
                {
                    foreach (var engine in engines)
                    {
                        if (engine.RepositoryURL.Equals(projectArea.Parent.ConnectionInfo.RepositoryURI))
                        {
                            // The label combines the engine Id with its status. WARNING status
                            // selects the warning icon, and every other status uses the normal
                            // engine icon.
                            BuildTreeViewItem treeItem = GetRootItem(
                                    BuildUtil.GetEngineDisplayString(engine.Id, engine.EngineStatus),
                                    BuildTreeItemType.BUILD_ENGINE);
                            treeItem.Parent = parent;
                            treeItem.Handle = engine;
                            treeItem.Icon =
                                    engine.EngineStatus == BuildEngineStatusType.WARNING
                                            ? BuildImageCollection.GetImageUri(BuildImageCollection.BUILD_ENGINE_WARN_ICON)
                                            : BuildImageCollection.GetImageUri(BuildImageCollection.BUILD_ENGINE_ICON);
                            treeItems.Add(treeItem);
                        }
                    }
                }
                // Sorting happens before the queue node is inserted at index 0, so the queue stays
                // first whatever the comparer does. For example, with two engines the result is
                // the queue, then the two engines in comparer order.
                treeItems.Sort(new BuildTreeItemsComparator());
                BuildTreeViewItem queue = GetRootItem(BuildUIResources.BuildQueue, BuildTreeItemType.BUILD_QUEUE);
                queue.Parent = parent;
                treeItems.Insert(0, queue);

                List<TreeItem> retItems = new List<TreeItem>(treeItems.Count);
                retItems.AddRange(treeItems.ToArray());
                monitor.Worked(25);
                return retItems;
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Resets only BuildContributions; the project area and any nodes already built are left as
        /// they are.
        /// </summary>
        public void ClearData()
        {
            BuildContributions = null;
        }
    }
}
