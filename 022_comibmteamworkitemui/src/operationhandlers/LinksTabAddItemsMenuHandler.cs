/*
 * Handles the add-related-link command on a work item editor's links tab by showing a modal dialog
 * and announcing what the user chose through the shared work item event mediator. A links field
 * whose item type is "WorkItem" gets a work item picker scoped to the project area's parent; a
 * field with a null item type gets a URL and comment prompt. The handler returns the operation
 * field, which the constructor sets to null and nothing else assigns.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.commands;
using com.ibm.team.workitem.ui.dialogs;
using com.ibm.team.workitem.ui.dialogs.workitemselection;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.workitemhistory.events;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui.handlers;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.workitem.ui.operationhandlers
{
    public class LinksTabAddItemsMenuHandler : OperationCommandHandler
    {
        private readonly AbstractOperation operation;
        private readonly string parentId;
        private readonly ProjectAreaWorkingCopy projectArea;
        private readonly EditorLinksDataFields editorLinksDataFields;

        /// <summary>
        /// Binds this handler to WorkItemCommands.AddRelatedLink through the base constructor. It
        /// also keeps the parent control, which later serves as the owner of the selection dialog.
        /// </summary>
        public LinksTabAddItemsMenuHandler(DependencyObject parentControl, string id, ProjectAreaWorkingCopy projectArea, EditorLinksDataFields fields)
            : base(parentControl, WorkItemCommands.AddRelatedLink)
        {
            operation = null;
            this.ParentControl = parentControl;
            this.parentId = id;
            this.editorLinksDataFields = fields;
            this.projectArea = projectArea;
        }

        public override string ActionTitle
        {
            get
            {
                return WorkItemUIResources.AssociateWorkItem_Menu;
            }
        }

        protected override string ErrorMessage
        {
            get
            {
                return WorkItemUIResources.ErrorAssociateWorkItem;
            }
        }

        protected override AbstractOperation CreateOperation(object sender, ExecutedRoutedEventArgs ea)
        {
            if (editorLinksDataFields != null)
            {
                string p_parentId = parentId;
                // Any other non-null item type matches neither branch, so no dialog opens and no
                // event is raised.
                if (editorLinksDataFields.ItemType == "WorkItem")
                {
                    List<WorkItemSummary> selectedWorkItems = null;
                    WorkItemSelectionDialog dialog = new WorkItemSelectionDialog(ParentControl, projectArea.Parent, true);
                    WPFUtil.ShowModalDialog(dialog);

                    // DialogResult is a nullable bool, so a cancel and a null result are treated
                    // alike and the selection stays null.
                    if (dialog.DialogResult == true)
                        selectedWorkItems = dialog.GetResults();

                    // An empty or cancelled selection raises no event.
                    if (selectedWorkItems != null && selectedWorkItems.Count > 0)
                    {
                        // Hands subscribers a new list holding the same summaries, not the list
                        // the dialog returned.
                        List<WorkItemSummary> result = new List<WorkItemSummary>();
                        foreach (WorkItemSummary wi in selectedWorkItems)
                        {
                            result.Add(wi);
                        }
                        WorkItemEventMediator.DefaultInstance.RaiseOnEditorLinksTabLinkAddedEvent(p_parentId, editorLinksDataFields, result);
                    }
                }
                else if (editorLinksDataFields.ItemType == null)
                {
                    // The heading fills the history display format with the initial window title
                    // and the field's display name.
                    string head = String.Format(WorkItemUIResources.WI_HISTORY_ITEM_DISPLAY_FORMAT,
                        WorkItemUIResources.EditorLinksTab_calm_InitialWindow_Title,
                        this.editorLinksDataFields.DisplayName);
                    AddLinkDialog dialog = new AddLinkDialog(head);
                    WPFUtil.ShowModalDialog(dialog);
                    if (dialog.DialogResult == true)
                    {
                        Dictionary<string, string> urlInfo = new Dictionary<string, string>();
                        urlInfo.Add("uri", dialog.ResultURL);
                        urlInfo.Add("comment", dialog.ResultComment);
                        // This branch only runs when ItemType is null, so the "type" entry is
                        // always null here.
                        urlInfo.Add("type", this.editorLinksDataFields.ItemType);
                        WorkItemEventMediator.DefaultInstance.RaiseOnEditorLinksTabLinkAddedEvent(p_parentId,editorLinksDataFields, urlInfo);
                    }
                }
            }

            return operation;
        }
    }
}
