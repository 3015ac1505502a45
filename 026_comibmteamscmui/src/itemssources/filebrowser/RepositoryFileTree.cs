
/*
 * Holds the top level of a repository file browser tree. InitializeTree validates the input,
 * builds a root node at "/" and subscribes to its ChildLoaded event before asking it to populate
 * its children. Meanwhile, the exposed collection shows only the pending placeholder node. When
 * the root reports its children loaded, AddFirstLevelElements replaces the placeholder with those
 * children and unsubscribes, so later loads of the root do not reset the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.RTC.NET.diagnostic;
using RepositoryItemType = com.ibm.team.scm.ui.filebrowser.RepositoryItemType;

namespace com.ibm.team.scm.ui.itemssources.filebrowser
{
    public class RepositoryFileTree
    {
        ObservableCollection<RepositoryItemViewModel> _fileBrowser;
        /// <summary>
        /// Null until InitializeTree runs.
        /// </summary>
        public ObservableCollection<RepositoryItemViewModel> FileBrowser
        {
            get
            {
                return _fileBrowser;
            }
        }

        RepositoryItemViewModel _rootNode;
        public RepositoryItemViewModel RootNode
        {
            get
            {
                return _rootNode;
            }
        }

        public RepositoryFileTree() { }

        /// <summary>
        /// Throws when validation fails. Calling it again creates a new root and a new collection
        /// in place of the old ones.
        /// </summary>
        public void InitializeTree(ParmsRepositoryFileBrowser input)
        {
            if (!ValidateInput(input))
            {
                throw new Exception(SCMUILibraryResources.InvalidInput);
            }

            _rootNode = new RepositoryItemViewModel(input, null);
            _rootNode.Path = @"/";
            _rootNode.ItemType = input.sourceItemType;
            _rootNode.ComponentId = input.componentId;
            _fileBrowser = new ObservableCollection<RepositoryItemViewModel>();
            // Subscribing before PrepareFirstLevelElements calls PopulateChildren means the event
            // is caught even if children load at once.
            _rootNode.ChildLoaded += AddFirstLevelElements;
            PrepareFirstLevelElements(input);
        }

        void AddFirstLevelElements(object sender, EventArgs e)
        {
            _fileBrowser.Clear();
            foreach (RepositoryItemViewModel child in _rootNode.Children)
            {
                _fileBrowser.Add(child);
            }
            // The handler is one-shot, so the first level is copied only once per root.
            _rootNode.ChildLoaded -= AddFirstLevelElements;
        }

        void PrepareFirstLevelElements(ParmsRepositoryFileBrowser input)
        {
            // Any dummy child is removed before population starts.
            if (_rootNode.HasDummyChild())
            {
                _rootNode.RemoveDummyChild();
            }
            _fileBrowser.Add(RepositoryItemViewModel.PendingNode);
            _rootNode.PopulateChildren();
        }

        public void Load(RepositoryItemViewModel[] resourceArray) { }

        public void Open(RepositoryItemViewModel resource) { }

        /// <summary>
        /// The repository must be non-null and the workspace id non-blank for every source type; a
        /// component id is required only for COMPONENT. Example: a WORKSPACE input with a null
        /// componentId passes, but a COMPONENT input whose componentId is "  " fails.
        /// </summary>
        bool ValidateInput(ParmsRepositoryFileBrowser input)
        {
            if (input.repository == null)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Repository can not be null");
                return false;
            }
            if (input.workspaceId == null || input.workspaceId.Trim().Equals(""))
            {
                RTCTrace.Msg(TraceLevel.Warning, "Active Workspace Id can not be null or blank");
                return false;
            }
            if (input.sourceItemType.Equals(RepositoryItemType.COMPONENT))
                if (input.componentId == null || input.componentId.Trim().Equals(""))
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Component Id can not be blank, if selected Item type Component");
                    return false;
                }
            return true;
        }
    }
}
