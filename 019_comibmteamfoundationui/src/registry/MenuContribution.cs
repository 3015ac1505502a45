using System.Collections.Generic;

namespace com.ibm.team.foundation.ui.registry
{
    /// <summary>
    /// Offers menu items for a selection; MenuContributionRegistry asks each registered
    /// contribution when a context menu opens.
    /// </summary>
    public abstract class MenuContribution
    {
        /// <summary>
        /// Adds the items that apply to the selection to result, if any. This one adds the item
        /// that CreateMenuItem makes for the element of a one-element selection.
        /// </summary>
        public virtual void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            if (selection.Count != 1)
            {
                return;
            }
            ContributedMenuItem item = CreateMenuItem(selection.SelectedElements[0]);
            if (item != null)
            {
                result.Add(item);
            }
        }

        /// <summary>
        /// The item for one selected element, or null when none applies; this one offers none.
        /// </summary>
        public virtual ContributedMenuItem CreateMenuItem(object element)
        {
            return null;
        }
    }
}
