/*
 * Defines two command bindings for work item query feeds. One subscribes the query found from the
 * command sender to a feed, using the repository of the sender's project area. The other opens a
 * modal picker dialog for choosing a query to subscribe to, and is enabled only while at least one
 * connected project area exists.
 */
using com.ibm.team.process.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.feeds;
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace com.ibm.team.workitem.ui.bindings
{
    class SubscribeToQueryFeedBinding : CommandBinding
    {
        public SubscribeToQueryFeedBinding()
        {
            // Command fixed to SubscribeToQueryFeed; the handlers' EditQuery names do not reflect
            // that.
            Command = WorkItemCommands.SubscribeToQueryFeed;

            CanExecute += this.CmdCanExecute_EditQuery;
            Executed += this.CmdExecuted_EditQuery;
        }

        public void CmdExecuted_EditQuery(object sender, ExecutedRoutedEventArgs e)
        {
            ProjectAreaWorkingCopy pac = CommandHandlersUtil.GetProjectArea(sender);
            QueryDTO queryDto = CommandHandlersUtil.GetQueryDTOFromTeamArtifacts(sender);

            // Both the project area and the query must be resolved from the sender; otherwise
            // nothing is subscribed.
            if (pac != null && queryDto != null)
            {

                com.ibm.team.repository.common.ITeamRepository repository = pac.Parent;

                try
                {
                    // Subscription failures are traced as errors and swallowed.
                    WorkitemFeedConfigurer.DefaultInstance.AddQueryFeed(queryDto, repository);
                }
                catch (Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Error, "Failed to subscribe to Query feed: " + ex);
                }
            }

            // The event is marked handled in all cases, including when nothing was subscribed.
            e.Handled = true;
        }


        public void CmdCanExecute_EditQuery(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; missing project area or query data is only detected on execution.
            e.CanExecute = true;
        }
    }

    class SubscribeToQueryPickerBinding : CommandBinding
    {
        public SubscribeToQueryPickerBinding()
        {
            Command = WorkItemCommands.SubscribeToQueryFeedDialog;

            CanExecute += this.CmdCanExecute_RunQuery;
            Executed += this.CmdExecuted_RunQuery;
        }

        public void CmdExecuted_RunQuery(object sender, ExecutedRoutedEventArgs e)
        {
            // The sender is cast to DependencyObject, so a sender of any other type throws here.
            feeds.view.SubscribeToQueryPickerDialog dialog = new feeds.view.SubscribeToQueryPickerDialog((System.Windows.DependencyObject)sender);
            com.ibm.team.foundation.ui.wpf.WPFUtil.ShowModalDialog(dialog);

            e.Handled = true;
        }

        public void CmdCanExecute_RunQuery(object sender, CanExecuteRoutedEventArgs e)
        {
            var projectAreas = projectareaselection.ProjectAreaPicker.GetAllConnectedProjectAreas(false);
            // Enabled only while the picker reports at least one project area; a null or empty
            // list disables the command.
            if (projectAreas != null && projectAreas.Count > 0)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }
    }
}
