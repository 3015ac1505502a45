using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.historyview.commands;
using com.ibm.team.scm.ui.historyview.handlers;

namespace com.ibm.team.scm.ui.historyview.menucontributions
{
    /// <summary>
    /// Adds the show-in-history entry to the context menu of a component, which shows the change
    /// sets of the component in its workspace.
    /// </summary>
    public class ComponentHistoryMenuContribution : MenuContribution
    {
        private readonly IHistoryViewPackage historyViewPackage;

        public ComponentHistoryMenuContribution(IHistoryViewPackage historyViewPackage)
        {
            this.historyViewPackage = historyViewPackage;
        }

        public override ContributedMenuItem CreateMenuItem(object element)
        {
            ComponentWrapper component = element as ComponentWrapper;
            if (component == null)
            {
                return null;
            }
            return CreateHistoryMenuItem(new ComponentHistoryHandler(historyViewPackage, component));
        }

        /// <summary>
        /// The show-in-history entry bound to the handler (a component's or a symbolic link's).
        /// </summary>
        internal static ContributedMenuItem CreateHistoryMenuItem(CommandHandler handler)
        {
            ContributedMenuItem item = new ContributedMenuItem
            {
                Command = HistoryCommands.ShowInHistoryView,
                Header = HistoryCommands.ShowInHistoryView.Text,
                MenuGroup = MenuGroup.Primary,
                Relevance = 9
            };
            item.CommandBindings.Add(handler.Binding);
            return item;
        }
    }
}
