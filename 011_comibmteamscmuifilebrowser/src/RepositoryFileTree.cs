using System;
using System.Collections.ObjectModel;
using com.ibm.team.scm.ui.filebrowser.resources;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;

namespace com.ibm.team.scm.ui.filebrowser{

    /// <summary>
    /// Holds the root node and the observable list of first-level items that is bound to the view.
    /// The root itself is not displayed.
    /// </summary>
    public class RepositoryFileTree
    {
        private ObservableCollection<RepositoryItemViewModel> _fileBrowser;
        private RepositoryItemViewModel _rootNode;

        public ObservableCollection<RepositoryItemViewModel> FileBrowser
        {
            get { return _fileBrowser; }
        }

        public RepositoryItemViewModel RootNode
        {
            get { return _rootNode; }
        }

        public RepositoryFileTree()
        {
        }

        /// <summmary>
        ///  To Initiate Tree with Repository , Workspace, with type Workspace/Component
        ///  Along With help of type decides what child component or folder to show.
        /// </summmary>
        /// <param name="input">passing the encapsulatted objects</param>
        public void InitializeTree(ParmsRepositoryFileBrowser input)
        {
            if(!ValidateInput(input))
            {
                throw new Exception(RepositoryBrowserResources.InvalidInput);
            }
            // The root is created with a placeholder, which PrepareFirstLevelElements removes
            // before the load starts.
            _rootNode = new RepositoryItemViewModel(input, null);
            _rootNode.Path = "/";
            _rootNode.ItemType = input.sourceItemType;
            _rootNode.ComponentId = input.componentId;
            _fileBrowser = new ObservableCollection<RepositoryItemViewModel>();
            // Subscribed before the load begins, so that the completion cannot be missed.
            _rootNode.ChildLoaded  += AddFirstLevelElements;
            PrepareFirstLevelElements(input);            
        }


        /// <summmary>
        ///  Method to copy the loaded children of the root node into the tree.
        /// </summmary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void AddFirstLevelElements(Object sender, EventArgs e)
        {
            // Replaces the pending row with the root's loaded children, or with its error row. The
            // handler then unsubscribes, so later reloads of the root are not mirrored.
            _fileBrowser.Clear();
            foreach (RepositoryItemViewModel childItem in _rootNode.Children)
            {
                _fileBrowser.Add(childItem);
            }
            _rootNode.ChildLoaded -= AddFirstLevelElements;
        }

         /// <summmary>
        ///  To Initialize Tree with Dummy nodes and load the children.
        /// </summmary>
        /// <param name="input"> Encapsulated parameters</param>
        private void PrepareFirstLevelElements(ParmsRepositoryFileBrowser input)
        {
            if (_rootNode.HasDummyChild())
            {
                _rootNode.RemoveDummyChild();
            }

            _fileBrowser.Add(RepositoryItemViewModel.PendingNode);
            _rootNode.PopulateChildren();
        }

        public void Load(RepositoryItemViewModel[] resourceArray)
        {
        }

        public void Open(RepositoryItemViewModel resource)
        {
        }

        /// <summmary>
        ///  Check whether input is valid or not. 
        /// </summmary>
        /// <param name="input">Encapsulated ParmsRepositoryFileBrowser Object </param>
        /// <returns> Whether the Input is Valid or not. </returns>
        private bool ValidateInput(ParmsRepositoryFileBrowser input)
        {
            // Workspace id is always required. Component id is required only when the source is a
            // component.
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
            if (Equals(input.sourceItemType , RepositoryItemType.COMPONENT))
            {
                if (input.componentId == null || input.componentId.Trim().Equals(""))
                {
                    RTCTrace.Msg(TraceLevel.Warning, "Component Id can not be blank, if selected Item type Component");
                    return false;
                }
            }
            return true;
        }
    }
}
