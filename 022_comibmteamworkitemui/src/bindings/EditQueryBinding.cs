/*
 * Opens the web-based query editor for the selected query and enables the command only when that
 * query is editable. A WorkItemQueryWrapper given as the command parameter takes priority over the
 * sender; otherwise the query ID and project area are read from the sender through
 * CommandHandlersUtil. Both paths end in the static ShowQueryEditor, which builds the edit-query
 * web location and opens it.
 */
#pragma warning disable 1591

namespace com.ibm.team.workitem.ui.bindings
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.RTC.NET.diagnostic;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.client.internalimpl;
    using com.ibm.team.repository.common;
    using com.ibm.team.workitem.ui.utils;
    using com.ibm.team.workitem.web.location;
    using com.ibm.team.workitem.common.wrapper;
    using com.ibm.team.workitem.ui.web.internalimpl;
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.process.common;
    using com.ibm.team.workitem.ui.commands;
    using com.ibm.team.workitem.ui.explorer;
    using com.ibm.team.workitem.ui.navigator;
    using com.ibm.team.foundation.core.wrappers;

    public class EditQueryBinding : CommandBinding
    {
        public EditQueryBinding()
            : base()
        {
            this.Command = WorkItemCommands.EditQuery;
            base.CanExecute += new CanExecuteRoutedEventHandler(CmdCanExecute_EditQuery);
            base.Executed += new ExecutedRoutedEventHandler(CmdExecuted_EditQuery);
        }

        public void CmdExecuted_EditQuery(
          object sender,
          ExecutedRoutedEventArgs e)
        {
            // A wrapper parameter wins; otherwise both values come from the sender and may be null
            // when the sender is neither a tree nor an explorer, and they are passed on without a
            // check.
            if (e.Parameter is WorkItemQueryWrapper)
            {
                ShowQueryEditor(e.Parameter as WorkItemQueryWrapper);
            }
            else
            {
                ProjectAreaWorkingCopy pac = CommandHandlersUtil.GetProjectArea(sender);
                string queryItemId = CommandHandlersUtil.GetQueryItemId(sender);
                ShowQueryEditor(queryItemId, pac);
                // After the editor is opened, a QueryTreeViewItem selection is flagged as edited;
                // other selections are left untouched.
                if (sender is TreeView)
                {
                    TreeView tree = sender as TreeView;
                    if (tree.SelectedItem is QueryTreeViewItem)
                    {
                        ((QueryTreeViewItem)tree.SelectedItem).IsEdited = true;
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// The wrapper carries only URLs and IDs, so the repository is resolved from RepositoryURL
        /// and the connected project area from ProjectAreaUUID; if either lookup gives null, no
        /// editor opens and nothing is reported.
        /// </summary>
        private void ShowQueryEditor(WorkItemQueryWrapper wrapper)
        {
            if (wrapper != null)
            {
                ITeamRepository teamRepo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(wrapper.RepositoryURL);
                if (teamRepo != null)
                {
                    ProjectAreaWorkingCopy projectAreaCopy = com.ibm.team.process.client.internalimpl.ProcessClient.DefaultInstance.GetConnectedProjectArea(teamRepo, wrapper.ProjectAreaUUID);
                    if (projectAreaCopy != null)
                        ShowQueryEditor(wrapper.ItemId, projectAreaCopy);
                }
            }
        }
        public void CmdCanExecute_EditQuery(
          object sender,
          CanExecuteRoutedEventArgs e)
        {
            // Uses the same priority as the executed handler, so enablement is judged by
            // GetQueryIsEditable on the same source the editor would be opened for.
            object source = sender; // if the cmd is executed from the tree
            // get the query from front end properly, if from the cmd bar
            if (e.Parameter is WorkItemQueryWrapper)
            {
                source = e.Parameter;
            }
            bool canExecute = CommandHandlersUtil.GetQueryIsEditable(source);
            e.CanExecute = canExecute;
        }
        /// <summary>
        /// Shows the edit query dialog in VS
        /// </summary>
        public static void ShowQueryEditor(string queryItemId, ProjectAreaWorkingCopy projectArea)
        {
            Location webLocation = WorkItemWebUrl.GetEditQueryWebUrl(queryItemId, projectArea);
            VisualStudioWorkItemWebUIProvider.Instance.OpenWebURL(webLocation);
        }
    }
}
#pragma warning restore 1591
