/*
 * Dialog holding a query picker that subscribes to a query's feed when the user double-clicks a
 * query, presses Enter on it or clicks OK. The selected tree item is resolved to its project area
 * and query, and the repository comes from the project area. WorkitemFeedConfigurer.AddQueryFeed
 * then creates the channel, or reuses the existing one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.feeds.view
{
    /// <summary>
    /// Interaction logic for SubscribeToQueryPickerDialog.xaml
    /// </summary>
    public partial class SubscribeToQueryPickerDialog : com.ibm.team.foundation.ui.dialogs.RTCDialog
    {
        public SubscribeToQueryPickerDialog(DependencyObject parent)
        {
            InitializeComponent();
            // Parents this WPF window to the Win32 window of the given object.
            com.ibm.team.foundation.ui.wpf.WPFUtil.ParentToWin32Window(parent, this);
            this.Picker.QueryDoubleClicked += new EventHandler(PerformQueryAction);
            this.Picker.EnterPressedOnQuery += new EventHandler(PerformQueryAction);
        }


        /// <summary>
        /// When nothing is selected, or the selection is not a work item tree item, nothing happens
        /// and the dialog stays open. Any work item tree item closes the dialog with a true result,
        /// even one that is not a query or for which no feed was added.
        /// </summary>
        private void PerformQueryAction(object sender, EventArgs args) {
            com.ibm.team.foundation.ui.TreeItem ti = this.Picker.GetSelectedItem();
            if (ti != null && ti is navigator.WorkItemTreeViewItem) {
                navigator.WorkItemTreeViewItem wti = (navigator.WorkItemTreeViewItem)ti;
                
                if (wti.Type == navigator.WorkItemTreeItemType.QUERY) {
                    com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea = com.ibm.team.workitem.ui.navigator.WorkItemTeamArtifactsMenuManager.GetProjectArea(wti);
                    com.ibm.team.workitem.query.rest.dto.QueryDTO query = (com.ibm.team.workitem.query.rest.dto.QueryDTO)wti.Handle;
                    if (projectArea != null && query != null) {
                        com.ibm.team.repository.common.ITeamRepository repo = projectArea.Parent;
                        try {
                            WorkitemFeedConfigurer.DefaultInstance.AddQueryFeed(query, repo);
                        } catch (Exception e) {
                            RTC.NET.diagnostic.RTCTrace
                                .Msg(System.Diagnostics.TraceLevel.Error, "Failed to subscribe to Query feed: " + e);
                        }
                    }
                }
                
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// The OK button takes the same path as double-click and Enter.
        /// </summary>
        private void runQueryDlgOKButton_Click(object sender, RoutedEventArgs e) {
            PerformQueryAction(sender, e);
        }
    }
}
