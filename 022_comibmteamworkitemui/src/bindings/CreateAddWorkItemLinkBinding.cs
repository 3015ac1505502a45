/*
 * Binds a supplied command to a handler that, when invoked from a menu item whose CommandParameter
 * is OpenWorkItemEditorData, shows a modal work item selection dialog for that data's repository
 * and, if the dialog is accepted, copies the chosen work item summaries into a new list. The
 * command id and source flag given to the constructor are kept in read-only fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.foundation.ui.wpf;


namespace com.ibm.team.workitem.ui.bindings
{
    public class CreateAddWorkItemLinkBinding : CommandBinding
    {
        private readonly String commandId;
        private readonly Boolean isEndSource;

        public CreateAddWorkItemLinkBinding(ICommand command, String commandId, Boolean isSource)
        {
            Command = command;
            Executed += CreateAddWorkItemLinkBinding_Executed;
            this.commandId = commandId;
            isEndSource = isSource;
        }

        private void CreateAddWorkItemLinkBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Invocations from anything other than a MenuItem, or with a parameter of another
            // type, do nothing.
            if (sender is MenuItem)
            {
                MenuItem menuItem = sender as MenuItem;

                OpenWorkItemEditorData openEditorData =
                        menuItem.CommandParameter as OpenWorkItemEditorData;

                if (openEditorData != null)
                {
                    string itemId = openEditorData.ItemId;

                    List<WorkItemSummary> newLinkedWorkItems = null;
                    WorkItemSelectionDialog dialog = new WorkItemSelectionDialog(menuItem, openEditorData.Repository, true);
                    WPFUtil.ShowModalDialog(dialog);
                    // DialogResult is nullable; a dialog closed with no result counts as
                    // cancelled, leaving the list null so nothing is copied.
                    if (dialog.DialogResult.GetValueOrDefault(false) == true)
                    {
                        newLinkedWorkItems = dialog.GetResults();
                    }

                    if (newLinkedWorkItems != null && newLinkedWorkItems.Count > 0)
                    {
                        List<WorkItemSummary> workItems = new List<WorkItemSummary>();
                        foreach (WorkItemSummary workItem in newLinkedWorkItems)
                        {
                            workItems.Add(workItem);
                        }                        
                    }
                }
            }
        }
    }    
}
