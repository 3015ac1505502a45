/*
 * Switches the grouping of an expression section in the team dashboard. When the command comes
 * from a menu item, that item becomes the only checked entry in MenuList. The command parameter
 * picks the grouping, which is written into the view's data model. The view is then refreshed, and
 * the section preferences are updated so the choice is saved.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.teamdashboard.view;
using com.ibm.team.workitem.rest;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.service.rest.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest;
using com.ibm.team.repository.client;

namespace com.ibm.team.workitem.ui.teamdashboard.handlers
{
    public class ExpressionViewGroupingHandler : CommandHandler
    {
        private readonly DynamicContentExpanderItem expanderItem;
        private readonly ExpressionSectionView expressionView;
        /// <summary>
        /// The menu items that act as one choice group; they are looped over whenever the command
        /// is sent from a MenuItem.
        /// </summary>
        public List<MenuItem> MenuList { get; set; }

        public ExpressionViewGroupingHandler(DynamicContentExpanderItem expander, ExpressionSectionView parent, RoutedUICommand command)
            : base(parent, command)
        {
            this.expanderItem = expander;
            this.expressionView = parent;
        }

        protected override void PerformExecute(object sender, ExecutedRoutedEventArgs e)
        {

            // Checking runs before the null-view check, so the menu shows the new choice even when
            // there is no view to update.
            if (sender is MenuItem)
            {
                foreach (MenuItem menu in this.MenuList)
                {
                    menu.IsChecked = menu == sender;
                }
            }
            // A missing parameter, or one that is not a ViewGroupingEnum, is treated as no
            // grouping.
            ViewGroupingEnum value = e.Parameter is ViewGroupingEnum ? (ViewGroupingEnum)e.Parameter : ViewGroupingEnum.NOGROUPING;
            if (this.expressionView == null)
                return;
            // Only these three values change GroupingType; any other enum value leaves it as it
            // was, but the view is still refreshed and the preferences still updated.
            switch (value)
            {
                case ViewGroupingEnum.NOGROUPING:
                    expressionView.DataModel.GroupingType = ViewGroupingEnum.NOGROUPING;
                    break;
                case ViewGroupingEnum.ITERATION:
                    expressionView.DataModel.GroupingType = ViewGroupingEnum.ITERATION;
                    break;
                case ViewGroupingEnum.APPROVAL:
                    expressionView.DataModel.GroupingType = ViewGroupingEnum.APPROVAL;
                    break;

            }
            expressionView.Refresh();
            WorkItemTeamDashboardContribution.UpdateSectionPreferences(expanderItem, this.expanderItem.Control as ExpressionSectionView, true);
        }

        protected override bool EvaluateCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // The command is always enabled, whatever the sender or arguments.
            return true;
        }

        public override String ActionTitle
        {
            get { return WorkItemUIResources.TeamDashboard_ConfigureSectionActionTitle; }
        }

        protected override String ErrorMessage
        {
            get { return WorkItemUIResources.TeamDashboard_ErrorConfiguringSection; }
        }
    }
}
