using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// Provides contributions specific to the Share menu
    /// </summary>
    public interface IMenuItemProvider
    {
        /// <summary>
        /// Gets the contributed menu item.
        /// </summary>
        ContributedMenuItem GetContributedMenuItem ();
    }
}
