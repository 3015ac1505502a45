using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.usercontrols;

namespace com.ibm.team.workitem.ui.bindings
{
    /// <summary>
    /// Lets the user pick a saved query of the connected project areas and run it: OK (or a
    /// double-click on a query) shows the query's work items in the explorer.
    /// </summary>
    public class RunQueryDialog : RTCDialog
    {
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();

        public RunQueryDialog(DependencyObject parent)
            : base(parent)
        {
            Title = WorkItemUIResources.WorkItemExplorer_RUN_QUERY_ACTION_TOOLTIP;
            Width = 420;
            Height = 480;
            Picker = new QueryPicker();
            DockPanel panel = new DockPanel { Margin = new Thickness(10), LastChildFill = true };
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(Picker);
            Content = panel;
            CommandBindings.Add(new ShowWorkItemsBinding());
            buttons.SetActionHandler(this);
        }

        /// <summary>The query tree the user picks from.</summary>
        public AbstractQueryPicker Picker { get; private set; }

        public override void PerformAction()
        {
            if (WorkItemCommands.ShowWorkItems.CanExecute(null, this))
            {
                WorkItemCommands.ShowWorkItems.Execute(null, this);
                base.PerformAction();
            }
        }
    }
}
