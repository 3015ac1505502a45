/*
 * A node of a tree of named items that fills its children only when first expanded. A node built
 * with addDummyChild holds one shared placeholder child so the view offers an expander before
 * anything is loaded. Setting IsExpanded to true swaps that placeholder for real children through
 * LoadChildItems, and setting it to false calls UnloadChildItems; both hooks do nothing here, so
 * subclasses supply the loading. Each change of IsExpanded raises PropertyChanged.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace com.ibm.team.feeds.impl
{
    /// <summary>
    /// A node of the feeds viewer's tree that loads its children when it is first expanded: until
    /// then a placeholder child gives it an expander.
    /// </summary>
    public class GenericTreeItem : INotifyPropertyChanged
    {
        /// <summary>
        /// All nodes share this one instance, and the expansion check compares by reference, so
        /// only this object marks a node as not yet loaded.
        /// </summary>
        private static readonly GenericTreeItem Placeholder = new GenericTreeItem(null, null, false);

        private readonly ObservableCollection<GenericTreeItem> children = new ObservableCollection<GenericTreeItem>();
        private bool expanded;

        public GenericTreeItem(string displayName, GenericTreeItem parent, bool addDummyChild)
        {
            DisplayName = displayName;
            Parent = parent;
            if (addDummyChild)
            {
                children.Add(Placeholder);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName { get; private set; }

        public GenericTreeItem Parent { get; private set; }

        public Uri Icon { get; set; }

        public ObservableCollection<GenericTreeItem> Children
        {
            get { return children; }
        }

        /// <summary>
        /// Expanding the node the first time loads its children; collapsing it unloads them.
        /// </summary>
        public bool IsExpanded
        {
            get { return expanded; }
            set
            {
                // Returning on an unchanged value avoids loading or unloading twice and a
                // redundant PropertyChanged.
                if (value == expanded)
                {
                    return;
                }
                expanded = value;
                // Loading runs only when the sole child is the placeholder; after a collapse, a
                // later expand reloads only if UnloadChildItems put the placeholder back.
                if (value && children.Count == 1 && children[0] == Placeholder)
                {
                    children.Clear();
                    LoadChildItems();
                }
                else if (!value)
                {
                    UnloadChildItems();
                }
                OnPropertyChanged("IsExpanded");
            }
        }

        protected virtual void LoadChildItems()
        {
        }

        protected virtual void UnloadChildItems()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the call on the same handler even if a
            // subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
