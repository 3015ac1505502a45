using System;
using System.Windows.Threading;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// Decides how a change of a CheckboxTreeItem's check state spreads to its children and
    /// parents. States are changed on the dispatcher's thread.
    /// </summary>
    public abstract class CheckStrategy
    {
        private readonly Dispatcher dispatcher;

        protected CheckStrategy(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Sets the item's state and, as asked, lets its strategy update its children and parents.
        /// </summary>
        public static void SetCheckedState(CheckboxTreeItem item, bool updateParent, bool updateChildren, bool? value)
        {
            item.SetCheckedState(value, updateParent, updateChildren, false);
        }

        internal void Update(CheckboxTreeItem item, bool updateParent, bool updateChildren, bool isInitialSet)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                UpdateGrayState(item, updateParent, updateChildren, isInitialSet);
            }
            else
            {
                dispatcher.Invoke(new Action(delegate { UpdateGrayState(item, updateParent, updateChildren, isInitialSet); }));
            }
        }

        /// <summary>
        /// Brings the children and parents of the item in line with its new state.
        /// </summary>
        protected abstract void UpdateGrayState(CheckboxTreeItem item, bool updateParent, bool updateChildren, bool isInitialSet);
    }

    /// <summary>
    /// Checking or unchecking an item does the same to all its children; a parent is checked
    /// when all its checkbox children are, unchecked when none is, and undetermined (null)
    /// otherwise.
    /// </summary>
    public class AllItemsCheckStrategy : CheckStrategy
    {
        public AllItemsCheckStrategy(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        protected override void UpdateGrayState(CheckboxTreeItem item, bool updateParent, bool updateChildren, bool isInitialSet)
        {
            if (updateChildren && item.IsChecked.HasValue)
            {
                foreach (TreeItem child in item.SubItems)
                {
                    CheckboxTreeItem childItem = child as CheckboxTreeItem;
                    if (childItem != null)
                    {
                        childItem.SetCheckedState(item.IsChecked, false, true, isInitialSet);
                    }
                }
            }
            if (updateParent)
            {
                CheckboxTreeItem parent = item.Parent as CheckboxTreeItem;
                if (parent != null)
                {
                    parent.SetCheckedState(StateOfChildren(parent), true, false, isInitialSet);
                }
            }
        }

        private static bool? StateOfChildren(CheckboxTreeItem parent)
        {
            bool any = false, all = true;
            foreach (TreeItem child in parent.SubItems)
            {
                CheckboxTreeItem childItem = child as CheckboxTreeItem;
                if (childItem == null)
                {
                    continue;
                }
                if (childItem.IsChecked != false)
                {
                    any = true;
                }
                if (childItem.IsChecked != true)
                {
                    all = false;
                }
            }
            if (all && any)
            {
                return true;
            }
            return any ? null : false;
        }
    }
}
