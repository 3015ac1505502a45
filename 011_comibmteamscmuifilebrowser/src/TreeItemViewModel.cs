using System.Collections.ObjectModel;

namespace com.ibm.team.scm.ui.filebrowser{

    /// <summary>
    /// Base tree node with lazy loading: an unexpanded node holds one shared placeholder child so
    /// the expander shows, and the real children are fetched on the first expand.
    /// </summary>
    public class TreeItemViewModel
    {
        /// <summary>
        /// One instance is shared by every node, so HasDummyChild and RemoveDummyChild identify the
        /// placeholder by identity, and it must never be used as a real node.
        /// </summary>
        private static TreeItemViewModel DummyItem = new TreeItemViewModel();
        private TreeItemViewModel _parent;
        private ObservableCollection<TreeItemViewModel> _children;
        private bool _isExpanded;
        /// <summary>
        /// Stays false from the start of a load or unload until the subclass sets it back, so
        /// expand and collapse toggles are ignored while a background load is still running.
        /// </summary>
        protected bool isOpComplete = true;

        /// <summary>
        /// Create a node
        /// </summary>
        /// <param name="_parent"> Parent Node</param>
        /// <param name="_addDummyItem">Whther to add a dummy child  false for root node true for others</param>
        public TreeItemViewModel(TreeItemViewModel _parent, bool _addDummyItem)
        {
            this._parent = _parent;
            this._isExpanded = false;
            this._children = new ObservableCollection<TreeItemViewModel>();
            if (_addDummyItem)
            {
                this._children.Add(DummyItem);
            }
        }

        private TreeItemViewModel()
        {
        }

        /// <summary>
        /// get the Parent 
        /// </summary>
        public TreeItemViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        ///  get the Children of Node.
        /// </summary>
        public ObservableCollection<TreeItemViewModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Load and Unload Children or remove Dummy item depending either it is expanded or not
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {                   
                    // While an operation is in flight the toggle is dropped without updating
                    // _isExpanded, so the view and the model can disagree until the user toggles
                    // again.
                    if (!isOpComplete)
                    {
                        return;
                    }
                    if (value)
                    {
                        // Children that are already loaded are kept, so expanding again does not
                        // refetch them.
                        if (HasRealChildren())
                        {
                            _isExpanded = value;
                            return;
                        }
                        if (HasDummyChild())
                        {
                            // Cleared before loading, so the subclass must reset isOpComplete when
                            // its load finishes, or the node stays locked for good.
                            isOpComplete = false;
                            RemoveDummyChild();
                            LoadChildItems();
                        }
                    }
                    else
                    {
                        isOpComplete = false;
                        UnloadChildItems();
                    }
                    _isExpanded = value;
                }
            }

        }

        /// <summary>
        /// Whether Node has Real Childrens
        /// </summary>
        /// <returns> If Node has Child</returns>
        public bool HasRealChildren()
        {
            // Only index 0 is checked, which relies on the placeholder always being the first and
            // only child whenever it is present.
            return (_children.Count > 0 && !_children[0].Equals(DummyItem));
        }

        /// <summary>
        /// Whether Node has Dummy Child
        /// </summary>
        public bool HasDummyChild()
        {
            return (_children.Count > 0 && _children[0].Equals(DummyItem));
        }

        /// <summary>
        /// A node built without a placeholder has no children, so it reports as a leaf until
        /// something is added.
        /// </summary>
        protected bool IsLeafNode()
        {
            return (_children.Count == 0);
        }

        /// <summary>
        /// Add Dummy Child
        /// </summary>
        public void AddDummyChild()
        {
            if (this._children == null)
                this._children = new ObservableCollection<TreeItemViewModel>();
            this._children.Add(DummyItem);
        }

        /// <summary>
        /// Remove Dummy Child
        /// </summary>
        public void RemoveDummyChild()
        {
            if (HasDummyChild()) this._children.RemoveAt(0);
        }

        /// <summary>
        /// Load Child Item for each node 
        /// </summary>
        protected virtual void LoadChildItems()
        {
        }

        /// <summary>
        /// UnLoad Child Item for each node
        /// </summary>
        protected virtual void UnloadChildItems()
        {
        }
    }
}
