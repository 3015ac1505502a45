/*
 * Adds a Show Change Summary item to a context menu when every selected element is a change set.
 * The item carries a new ShowChangeSummaryHandler built over those change sets, placed in the
 * Navigate group with relevance 5.
 */
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.changesummary.handler;
using com.ibm.team.filesystem.changesummary.resources;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.changesummary.ui.menu
{
    /// <summary>
    /// Offers, for the change sets selected in a view, to show their change summary
    /// (ShowChangeSummaryHandler).
    /// </summary>
    public class ChangeSummaryMenuContribution : MenuContribution
    {
        private readonly IChangeSummaryViewProvider viewProvider;

        public ChangeSummaryMenuContribution(IChangeSummaryViewProvider viewProvider)
        {
            this.viewProvider = viewProvider;
        }

        public override void CreateMenuItems(Selection selection, ICollection<ContributedMenuItem> result)
        {
            ChangeSetWrapper[] changeSets = selection.SelectedElements.OfType<ChangeSetWrapper>().ToArray();
            // Comparing with selection.Count rejects mixed selections. For example, 3 selected
            // elements of which 2 are change sets gives 2 != 3, so nothing is offered. An empty
            // selection also offers nothing.
            if (changeSets.Length == 0 || changeSets.Length != selection.Count)
            {
                return;
            }
            ShowChangeSummaryHandler handler = new ShowChangeSummaryHandler(viewProvider, changeSets);
            ContributedMenuItem item = new ContributedMenuItem
            {
                Command = handler.Command,
                Header = ChangeSummaryViewResources.ShowChangeSummary,
                MenuGroup = MenuGroup.Navigate,
                Relevance = 5
            };
            // Without the handler's binding, choosing the item would not reach
            // ShowChangeSummaryHandler.PerformExecute.
            item.CommandBindings.Add(handler.Binding);
            result.Add(item);
        }
    }
}
