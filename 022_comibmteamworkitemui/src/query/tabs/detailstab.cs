/*
 * Code-behind for a query editor details tab. It keeps the editor data handed to its constructor
 * and reacts to three routed events from its markup. Team sharing opens Popup1. User sharing shows
 * a modal contributor selection dialog built from the parent of the editor's project area. The
 * description edit handler enables the descvalue control.
 */
namespace com.ibm.team.workitem.ui.query.tabs
{
    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui.wpf;
    using com.ibm.team.process.common;
    using com.ibm.team.process.ui.dialogs;
    using com.ibm.team.repository.service;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.workitem.client;
    using com.ibm.team.workitem.client.internalimpl;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.rest.dto;
    using com.ibm.team.workitem.ui.query.controller;
    using com.ibm.team.workitem.ui.query.widgets;
    using com.ibm.team.workitem.ui.resources;
    using com.ibm.team.workitem.ui.utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for Detailstab.xaml
    /// </summary>
    public partial class Detailstab : UserControl
    {
        /// <summary>
        /// Supplied by the constructor and read only by the user sharing handler, which needs
        /// data.ProjectArea, so it must not be null when that handler runs.
        /// </summary>
        private readonly QueryEditorData data;

        public Detailstab(QueryEditorData editordata)
        {
            this.data = editordata;
            this.InitializeComponent();
        }

        private void TeamSharingEventHandler(object sender, RoutedEventArgs e)
        {
            Popup1.IsOpen = true;
        }

        private void UserSharingEventHandler(object sender, RoutedEventArgs e)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "EditorSubscribersWidget : Entering SubscribersAddButton_Click");
            ContributorSelectionDialog dialog = new ContributorSelectionDialog(this, data.ProjectArea.Parent, true, WorkItemUIResources.ContributorSelectionDialog_TITLE, WorkItemUIResources.Editor_Subscribers_AddSubscriberComment);
            WPFUtil.ShowModalDialog(dialog);
            try
            {
                // DialogResult is a nullable bool, so a cancelled or unset result (false or null)
                // skips all selection handling.
                if (dialog.DialogResult == true)
                {
                    List<ContributorWorkingCopy> selectedContributors = dialog.GetSelectedContributors();
                    // A null or empty selection returns here, inside the try, so the exiting trace
                    // message at the end is not written on this path.
                    if ((selectedContributors == null) || (selectedContributors.Count <= 0))
                    {
                        return;
                    }

                    foreach (ContributorWorkingCopy copy in selectedContributors)
                    {
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures while reading the selection are traced at Error level and swallowed,
                // after which the exiting trace still runs.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, " Error in Adding new subscriber " + exception.Message);
            }
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "EditorSubscribersWidget : Exiting SubscribersAddButton_Click");
        }

        private void EditDescriptionHandler(object sender, RoutedEventArgs e)
        {
            // This handler only enables the field and never disables it again.
            this.descvalue.IsEnabled = true;
        }
    }
}
