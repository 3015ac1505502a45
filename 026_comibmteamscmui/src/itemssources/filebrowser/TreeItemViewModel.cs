/*
 * Base node for a lazily filled tree. A shared dummy child marks a node that can be expanded but
 * has not loaded yet, and IsExpanded turns expand and collapse into calls to the LoadChildItems
 * and UnloadChildItems hooks. isOpComplete blocks further expansion changes until a subclass
 * reports the pending operation done.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace com.ibm.team.scm.ui.itemssources.filebrowser
{
	public class TreeItemViewModel : INotifyPropertyChanged
	{
		private TreeItemViewModel _parent;

		private ObservableCollection<TreeItemViewModel> _children;

		private bool _isExpanded;

		/// <summary>
		/// Cleared before a load or unload starts; subclasses must set it back to true, or
		/// IsExpanded ignores every later change.
		/// </summary>
		protected bool isOpComplete = true;
		public TreeItemViewModel(TreeItemViewModel _parent, bool _addDummyItem)
		{
			this._parent = _parent;
			_isExpanded = false;
			_children = new ObservableCollection<TreeItemViewModel>();
			if (_addDummyItem)
			{
				_children.Add(DummyItem);
			}
		}

		/// <summary>
		/// Used only for DummyItem, which therefore has no parent and a null children collection.
		/// </summary>
		private TreeItemViewModel()
		{
		}

		private static TreeItemViewModel DummyItem = new TreeItemViewModel();

		public TreeItemViewModel Parent
		{
			get
			{
				return _parent;
			}
		}

		public ObservableCollection<TreeItemViewModel> Children
		{
			get
			{
				return _children;
			}
		}

		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}

			set
			{
				if (_isExpanded != value)
				{
					// While a load or unload is still running, the change is dropped and
					// IsExpanded keeps its old value.
					if (!isOpComplete)
					{
						return;
					}

					if (value)
					{
                        if (HasRealChildren()) {
                            //This is the case when an exception is shown in expanded node.
                            _isExpanded = value;
                            return;
                        }

						// An expanding node with no children and no dummy only records the flag
						// and loads nothing.
						if (HasDummyChild())
						{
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

		public bool HasRealChildren()
		{
			// The dummy is recognised only at index 0, by reference.
			return (_children.Count > 0 && _children[0] != DummyItem);
		}

		public bool HasDummyChild()
		{
			return (_children.Count > 0 && _children[0] == DummyItem);
		}

		protected bool IsLeafNode()
		{
			return (_children.Count == 0);
		}

		public void AddDummyChild()
		{
			if (_children == null)
			{
				_children = new ObservableCollection<TreeItemViewModel>();
			}

			_children.Add(DummyItem);
		}

		public void RemoveDummyChild()
		{
			if (HasDummyChild())
			{
				_children.RemoveAt(0);
			}
		}

        protected virtual void LoadChildItems() { }

        protected virtual void UnloadChildItems() { }
		
		#region INotifyPropertyChanged Members

		protected event PropertyChangedEventHandler PropertyChanged;
		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add { PropertyChanged += value; }
			remove { PropertyChanged -= value; }
		}
		
		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion		
	}
}
