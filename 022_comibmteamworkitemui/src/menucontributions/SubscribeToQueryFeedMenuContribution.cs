/*
 * Supplies one menu entry in the move/copy group that runs the SubscribeToQueryFeedDialog command
 * through SubscribeToQueryPickerBinding.
 */
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.bindings;
using com.ibm.team.workitem.ui.commands;

namespace com.ibm.team.workitem.ui.menucontributions {
    class SubscribeToQueryFeedMenuContribution : MenuContribution {
        /// <summary>
        /// The element is ignored and no command parameter is set, so the entry is the same
        /// whatever is selected.
        /// </summary>
        public override ContributedMenuItem CreateMenuItem(object element)
        {
            return new ContributedMenuItem() {
                CommandBindings = { new SubscribeToQueryPickerBinding() },
                Command = WorkItemCommands.SubscribeToQueryFeedDialog,
                Header = WorkItemUIResources.SubscribeToQueryFeed_Menu,
                MenuGroup = MenuGroup.MOVE_COPY
            };
        }
    }
}
