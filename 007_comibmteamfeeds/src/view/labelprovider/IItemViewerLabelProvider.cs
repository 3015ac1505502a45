/*
 * Implementations fill the given ItemViewerLabel from the given element object.
 */
using com.ibm.team.feeds.view.javascript;

namespace com.ibm.team.feeds.view.labelprovider
{
    public interface IItemViewerLabelProvider
    {
        void UpdateLabel(ItemViewerLabel label, object element);
    }
}
