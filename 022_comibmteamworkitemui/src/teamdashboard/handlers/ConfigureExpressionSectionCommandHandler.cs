/*
 * Configures an expression-based dashboard section when its command runs. If the expander hosts an
 * ExpressionSectionView, it opens ConfigureQuerySectionDialog on that view's data model. It asks
 * the expander item to refresh only when the dialog was accepted and reports changes. It then
 * always writes the section's preferences, including after a cancel.
 */
using System.Windows;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.usercontrols.expander;

using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.teamdashboard.view;
using System.Windows.Input;



namespace com.ibm.team.workitem.ui.teamdashboard.handlers
{
    public class ConfigureExpressionSectionCommandHandler : CommandHandler
    {

        private readonly DynamicContentExpanderItem expanderItem;

        public ConfigureExpressionSectionCommandHandler(DynamicContentExpanderItem expanderItem, DependencyObject parent, RoutedUICommand command)
            : base(parent, command)
        {
            this.expanderItem = expanderItem;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs args)
        {
            // Any other hosted control makes the command a no-op: no dialog and no preference
            // write.
            if (expanderItem.Control is ExpressionSectionView)
            {
                ExpressionSectionView view = (ExpressionSectionView)expanderItem.Control;
                ExpressionSectionDataModel dataModel = view.DataModel;

                ConfigureQuerySectionDialog dialog = new ConfigureQuerySectionDialog(expanderItem, dataModel);

                // ShowDialog returns a nullable bool, so a null result counts the same as a
                // cancel. Both conditions must hold before refreshing.
                if (dialog.ShowDialog() == true && dialog.IsDirty)
                {
                    expanderItem.Refresh();
                }
                // Update persistence layer for section.
                WorkItemTeamDashboardContribution.UpdateSectionPreferences(expanderItem, expanderItem.Control as ExpressionSectionView, true);
            }
        }

        public override string ActionTitle
        {
            get
            {
                return WorkItemUIResources.TeamDashboard_ConfigureSectionActionTitle;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return WorkItemUIResources.TeamDashboard_ErrorConfiguringSection;
            }
        }
    }
}
