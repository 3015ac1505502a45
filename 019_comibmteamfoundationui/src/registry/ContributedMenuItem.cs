using System.Windows.Controls;

namespace com.ibm.team.foundation.ui.registry
{
    /// <summary>
    /// A menu item that a menu contribution adds: ContextMenuHelper places it in its group, and
    /// within the group by relevance, the highest first.
    /// </summary>
    public class ContributedMenuItem : MenuItem
    {
        public ContributedMenuItem()
        {
            MenuGroup = MenuGroup.DEFAULT;
        }

        public MenuGroup MenuGroup { get; set; }

        public int Relevance { get; set; }
    }
}
