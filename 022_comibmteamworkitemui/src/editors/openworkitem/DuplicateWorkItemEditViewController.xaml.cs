/*
 * Opens a new, unsaved work item in the editor with values copied from an existing one. The caller
 * must set the source work item and the attributes to copy before the fetch runs.
 * FetchEditDataOperation builds editor data for a new item, reads the source item, collects values
 * for the chosen attribute ids and sets the current user as the only subscriber.
 * DisplayInitialEditData then marks the page dirty, adds a "copied from" link and pushes the
 * collected values into the UI, and DisplayCompleted marks the editor dirty. After
 * ResetSaveParameters, all later fetches and displays use only the base behaviour.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common.transport;
using com.ibm.team.repository.service;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.model;
using com.ibm.team.workitem.common.wrapper;
using com.ibm.team.workitem.common.workflow;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.editors.utils;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wizards.createworkitemcopy;
using Control = System.Windows.Controls.Control;
using Panel = System.Windows.Controls.Panel;
using TextBox = System.Windows.Controls.TextBox;
using System.Threading;
namespace com.ibm.team.workitem.ui.editors.openworkitem
{
    public class DuplicateWorkItemEditViewController : OpenWorkItemEditViewController
    {
        private OpenWorkItemEditorData editorData;
        /// <summary>
        /// Set to true by the constructor and cleared only by ResetSaveParameters; while true,
        /// fetch and display copy from the source work item instead of using the base behaviour.
        /// </summary>
        bool isDuplicateModeOn;

        WorkItemWrapper sourceWorkItemWrapper;
        List<AttributeListItem> sourceAttributesToBeCopied;
        /// <summary>
        /// Attribute id to value read from the source item; it is filled during the fetch and read
        /// back in DisplayInitialEditData.
        /// </summary>
        Dictionary<string, object> attributeModifiedList;
        public DuplicateWorkItemEditViewController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact)
            : base(parent, uniqueFileName, uniqueDocumentId, newArtifact)
        {
            isDuplicateModeOn = true;
            sourceAttributesToBeCopied = new List<AttributeListItem>();
            attributeModifiedList = new Dictionary<string, object>();
        }

        /// <summary>
        /// Must be called before a fetch in duplicate mode, because FetchEditDataOperation reads
        /// WorkItemItemID from this wrapper.
        /// </summary>
        internal void SetSourceWrapper(WorkItemWrapper wrapper)
        {
            sourceWorkItemWrapper = wrapper;
        }

        internal void SetAttributesToBeCopied(List<AttributeListItem> list)
        {
            sourceAttributesToBeCopied = list;
        }

        public override void SetEditorData(Object data)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "DuplicateWorkItemEditViewController: Entering SetEditorData");
            // The "as" cast gives null for any other data type. The field is kept so the fetch can
            // later replace it with new-item data.
            editorData = data as OpenWorkItemEditorData;
            base.SetEditorData(editorData);
            RTCTrace.Msg(TraceLevel.Verbose, "DuplicateWorkItemEditViewController: Exiting SetEditorData");
        }

        protected override object FetchEditDataOperation(Object arg, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Verbose, "DuplicateWorkItemEditViewController: Entering FetchEditDataOperation");
            // The task has 100 units, made of four sub-monitors of 20 and one Worked(20), so it
            // reaches 100 when all five steps finish.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.RETRIEVING_WORK_ITEM, 100);
            // Both maps are emptied so that a repeated fetch does not keep values from an earlier
            // run.
            editorData.ClearAllMapData();
            attributeModifiedList.Clear();
            try
            {
                if (isDuplicateModeOn)
                {
                    ProgressMonitorUtil.CheckCancel(monitor);
                    // The editor data is replaced with data for a brand-new work item. The copied
                    // values are later applied on top of it.
                    editorData = WorkItemEditorControllerUtils.RetrieveEditorDataForNewWorkItem(editorData, new SubProgressMonitor(monitor, 20));
                    monitor.Worked(20);

                    WorkItemDTO sourceworkItemDTO = WorkItemClient.DefaultInstance.GetWorkItem(sourceWorkItemWrapper.WorkItemItemID, editorData.Repository, true, false, false, false, new SubProgressMonitor(monitor, 20));

                    // Only the ids the caller selected are sent, so no other source attribute is
                    // copied.
                    List<String> attributeIds = sourceAttributesToBeCopied.Select(attr => attr.AttributeId).ToList();
                    attributeModifiedList = EditorWorkItemUtils.GetAttributesValuemapForGivenIds(
                        editorData, sourceworkItemDTO, attributeIds, new SubProgressMonitor(monitor, 20));

                    AddAppropriateEntriesForDuplication(attributeModifiedList);

                    EditorWorkItemUtils.FillInRichHoverLinkDetails(editorData, new SubProgressMonitor(monitor, 20));
                   
                    ProgressMonitorUtil.CheckCancel(monitor);
                }
                else
                {
                    base.FetchEditDataOperation(arg, monitor);
                }
                RTCTrace.Msg(TraceLevel.Verbose, "DuplicateWorkItemEditViewController: Exiting FetchEditDataOperation");
                return null;
            }
            catch (com.ibm.team.repository.TeamRepositoryException exp)
            {
                if (CurrentDispatcher != null)
                {
                    CurrentDispatcher.Invoke(
                        new ThreadStart(() =>
                                            {
                                                ExceptionHandler.HandleException(Parent,
                                                                                 WorkItemUIResources.
                                                                                     LightweightWorkItemCreator_ERROR_LOADING_WORK_ITEM,
                                                                                 exp.Message, exp);
                                            }));
                }
            }
            finally
            {
                monitor.Done();
            }
            return null;
        }

        private void AddAppropriateEntriesForDuplication(Dictionary<string, object> modifiedList)
        {
            // Any subscriber value copied from the source is removed first. This makes the copy's
            // subscription the current user alone, and it lets Add run without a duplicate-key
            // exception. If no contributor is logged in, there is no subscription entry.
            if (modifiedList.ContainsKey("internalSubscriptions"))
            {
                modifiedList.Remove("internalSubscriptions");
            }
            var contributor = TeamPlatform.GetTeamRepositoryClient().GetCurrentLoggedInContributor(editorData.Repository);
            if (contributor != null)
            {
                modifiedList.Add("internalSubscriptions", contributor);
            }
        }

        protected override void DisplayInitialEditData()
        {
            base.DisplayInitialEditData();
            if (isDuplicateModeOn)
            {
                // The page is marked dirty, the "copied from" link is added, and the copied values
                // are shown, all after the base display has run.
                RaisePageDirty(this, new EventArgs());
                AddCopiedFromNode(sourceWorkItemWrapper.WorkItemItemID, editorData);
                UpdateEditorAttributesUIValues(attributeModifiedList);
            }
        }

        protected override void DisplayCompleted()
        {
            base.DisplayCompleted();
            if (isDuplicateModeOn)
            {
                // The editor is set dirty after base completion so that the copy is treated as
                // unsaved.
                editor.Dirty = true;
            }
        }

        protected override void ResetSaveParameters()
        {
            // Turning the mode off makes later fetches go to base.FetchEditDataOperation and makes
            // display skip the copy steps.
            isDuplicateModeOn = false;
        }

        private void AddCopiedFromNode(String workItemItemId, OpenWorkItemEditorData workItemEditorData)
        {
            // Builds the link-tree entry for the "copied work item" link type, labelled "copied
            // from" and pointing at the source item's id, and queues it as a modified link value.
            Dictionary<String, String> map = EditorWorkItemUtils.CreateMapForLinksTree("com.ibm.team.workitem.linktype.copiedworkitem", WorkItemUIResources.CreateWorkItemCopy_CopiedFrom, workItemItemId, true, true);
            workItemEditorData.AddToLinkTreeModifiedValues(map);
        }
    }
}
