using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.view.javascript
{
    /// <summary>
    /// Sets the display fields of a label for one element of the viewer.
    /// </summary>
    public interface IItemViewerLabelProvider
    {

        void UpdateLabel(ItemViewerLabel label, object element);

    }
}
