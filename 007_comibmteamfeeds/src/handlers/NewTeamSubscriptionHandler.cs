/*
 * Handles the command that subscribes to a process area feed from a tree view. It shows the area
 * picker modally with the tree view as parent, then reads the chosen project area and team area
 * once the dialog returns. Each one that is non-null gets its own feed, so a single choice can
 * create two feeds. Any exception from feed creation is written to the trace and shown in an error
 * dialog. CmdCanExecute always reports that the command can run.
 */
using System.Windows.Input;
using com.ibm.team.feeds.resources;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.dialogs.processareapicker;
using System;
using System.Diagnostics;
using System.Windows.Controls;

namespace com.ibm.team.feeds.handlers
{
    class NewTeamSubscriptionHandler
    {
        private TreeView parent;

        public NewTeamSubscriptionHandler(TreeView parent)
        {
            this.parent = parent;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
              ProcessAreaPickerDialog dialog = new ProcessAreaPickerDialog(parent);
              WPFUtil.ShowModalDialog(dialog);
              ProjectAreaWorkingCopy projectArea = dialog.SelectedProjectArea;
              TeamAreaWorkingCopy teamArea = dialog.SelectedTeamArea;

              // If adding the project area feed throws, the team area feed is not attempted.
              try
              {
                if (projectArea != null)
                {
                  FeedFactory.DefaultInstance().AddProjectAreaFeed(projectArea);
                }
                if (teamArea != null)
                {
                  FeedFactory.DefaultInstance().AddTeamAreaFeed(teamArea);
                }
              }
              catch (Exception ex)
              {
                RTCTrace.Msg(TraceLevel.Info, "Error! Failed to create feed on Team Event Subscription: " + ex);
                ExceptionHandler.Handle(FeedsResourceProvider.Feed_Error_Dialog_Title, FeedsResourceProvider.Feed_Creation_Error, ex);
              }
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
