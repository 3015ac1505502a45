using System;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// A tree item with a three-state check box. Its CheckStrategy, if any, spreads a change of
    /// its state to its children and parents.
    /// </summary>
    public class CheckboxTreeItem : TreeItem
    {
        private bool? isChecked;
        private readonly CheckStrategy strategy;

        public CheckboxTreeItem(string name, Uri icon, TreeItem parent, object handle, bool? isChecked)
            : this(name, icon, parent, handle, isChecked, null)
        {
        }

        public CheckboxTreeItem(string name, Uri icon, TreeItem parent, object handle, bool? isChecked, CheckStrategy strategy)
            : base(name, icon, parent, handle)
        {
            this.isChecked = isChecked;
            this.strategy = strategy;
        }

        /// <summary>
        /// Raised after the check state of any item has been changed by the user or by code.
        /// </summary>
        public static event EventHandler CheckStateChanged;

        /// <summary>
        /// Setting it (as the check box does) spreads the new state through the strategy.
        /// </summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set { SetCheckedState(value, true, true, false); }
        }

        /// <summary>
        /// Sets the state without spreading it.
        /// </summary>
        public void SetCheckedState(bool? value)
        {
            SetCheckedState(value, false, false, false);
        }

        internal void SetCheckedState(bool? value, bool updateParent, bool updateChildren, bool isInitialSet)
        {
            bool changed = isChecked != value;
            isChecked = value;
            OnPropertyChanged("IsChecked");
            if (strategy != null && (updateParent || updateChildren))
            {
                strategy.Update(this, updateParent, updateChildren, isInitialSet);
            }
            EventHandler handler = CheckStateChanged;
            if (changed && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
