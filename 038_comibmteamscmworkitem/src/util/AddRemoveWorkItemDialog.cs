using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.workitem.handlers;

namespace com.ibm.team.scm.workitem.util
{
    /// <summary>
    /// The work items linked to one outgoing change set of a repository: shown, or (as the removal
    /// dialog) offered for unlinking, each checked, through the checked selection dialog.
    /// </summary>
    public class AddRemoveWorkItemDialog
    {
        private readonly DependencyObject parent;
        private readonly string repositoryUrl;
        private readonly string title;
        private readonly bool isRemoveDialog;

        public AddRemoveWorkItemDialog(DependencyObject parent, string repositoryUrl, string title, bool isRemoveDialog)
        {
            this.parent = parent;
            this.repositoryUrl = repositoryUrl;
            this.title = title;
            this.isRemoveDialog = isRemoveDialog;
        }

        /// <summary>
        /// Lists the labels of the linked work items, with the repository they are in.
        /// </summary>
        public void ShowWorkItems(WorkitemInfo[] workItems)
        {
            StringBuilder text = new StringBuilder(repositoryUrl);
            foreach (WorkitemInfo workItem in workItems ?? new WorkitemInfo[0])
            {
                text.AppendLine();
                text.Append(workItem.ToString());
            }
            MessageDialog.Info(parent, title, text.ToString());
        }

        /// <summary>
        /// The work items the user chose to unlink; none when the dialog is cancelled, when there is
        /// nothing to unlink, or when this is not the removal dialog.
        /// </summary>
        public WorkitemInfo[] GetRemovedWorkItems(WorkitemInfo[] workItems)
        {
            List<WorkitemInfo> removed = new List<WorkitemInfo>();
            if (!isRemoveDialog || workItems == null || workItems.Length == 0)
                return removed.ToArray();
            CheckedListSelectionDialog dialog = new CheckedListSelectionDialog(parent, title,
                com.ibm.team.filesystem.changeset.ResourceUtil.SelectWorkitems, workItems);
            WPFUtil.ShowModalDialog(dialog);
            if (dialog.DialogResult == true)
            {
                foreach (object selected in dialog.GetSelectedItems())
                {
                    if (selected is WorkitemInfo)
                        removed.Add((WorkitemInfo)selected);
                }
            }
            return removed.ToArray();
        }
    }

    /// <summary>
    /// The work item options of a check in and deliver: whether to ask for work items to link to
    /// change sets that have none.
    /// </summary>
    public sealed class DeliverWorkItemPreferences
    {
        public readonly bool AskForWorkItems;

        public DeliverWorkItemPreferences(bool askForWorkItems)
        {
            AskForWorkItems = askForWorkItems;
        }
    }
}
