/*
 * Provides a context-menu command that expands or collapses a fixed set of change summary tree
 * nodes. The nodes, the direction and the menu title are fixed at construction.
 * GetContributedMenuItem puts the command and its binding in the navigate/open group. Executing
 * the command passes each node to ChangeSummaryUtil.ExpandCollapseNodes.
 */
using System.Collections.Generic;
using System.Windows.Input;
using com.ibm.team.filesystem.changesummary.commands;
using com.ibm.team.filesystem.changesummary.data;
using com.ibm.team.filesystem.changesummary.resources;
using com.ibm.team.filesystem.changesummary.util;
using com.ibm.team.filesystem.changesummary.view;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.filesystem.changesummary.handler
{
    /// <summary>
    /// Expands (or collapses) the nodes of the change summary's tree and everything below them.
    /// </summary>
    internal class ExpandCollapseChildrenHandler : CommandHandler
    {
        /// <summary>
        /// The caller's list is kept by reference, so later changes the caller makes to it are seen
        /// here.
        /// </summary>
        private readonly List<ChangeSummaryTreeItem> nodes;
        /// <summary>
        /// True expands the nodes and false collapses them; the same handler type serves both menu
        /// items.
        /// </summary>
        private readonly bool expand;
        private readonly string title;

        public ExpandCollapseChildrenHandler(ChangeSummaryContentControl control, ChangeSummaryView view, List<ChangeSummaryTreeItem> nodes, bool expand, string title)
            : base(control, ChangeSummaryViewCommands.ExpandCollapseChildrenCommand)
        {
            this.nodes = nodes;
            this.expand = expand;
            this.title = title;
        }

        public override string ActionTitle
        {
            get { return title; }
        }

        /// <summary>
        /// The error text reused here is the one for fetching the consolidated changes report.
        /// </summary>
        protected override string ErrorMessage
        {
            get { return ChangeSummaryViewResources.ErrorFetchingConsolidatedChangesReport; }
        }

        public ContributedMenuItem GetContributedMenuItem()
        {
            return new ContributedMenuItem
            {
                Command = Command,
                Header = title,
                CommandBindings = { Binding },
                MenuGroup = MenuGroup.NAVIGATE_OPEN
            };
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // A null or empty node list disables the command.
            return nodes != null && nodes.Count > 0;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // Nodes are handled one after another in list order, each on its own.
            foreach (ChangeSummaryTreeItem node in nodes)
            {
                ChangeSummaryUtil.ExpandCollapseNodes(node, expand);
            }
        }
    }
}
