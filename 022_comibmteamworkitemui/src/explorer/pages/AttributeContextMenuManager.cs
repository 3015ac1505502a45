/*
 * Builds WPF menu items from the value lists the presentation properties give for the project
 * area. Each value item's Click captures an attribute id and a value id. A click runs a bulk edit
 * of whatever work items are selected at that moment, in the background, with progress in the
 * status bar. GetMenuItems gives state and resolution submenus without items; AddStateSubMenuItem
 * and AddResolutionSubMenuItem fill them and clear them first, so opening the menu again does not
 * stack duplicates. After an edit, an error or the first non-OK report is shown and the explorer
 * rebuilds its view without the cache.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.utils.editableProperties;
using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;

namespace com.ibm.team.workitem.ui.explorer.pages
{
    /// <summary>
    /// The explorer's "change attribute" context menu: one submenu per column whose attribute can
    /// be changed for several work items at once, whose items set that value on the selected work
    /// items. The state submenu offers the workflow actions, the resolution submenu the
    /// resolutions; both are filled when the menu opens.
    /// </summary>
    public class AttributeContextMenuManager
    {
        /// <summary>
        /// Compared with the column attribute's Id to give state and resolution their own handling.
        /// </summary>
        private const string STATE = "internalState";
        private const string RESOLUTION = "internalResolution";
        /// <summary>
        /// Serves both as the value list key and as the attribute written, so a state item sends a
        /// workflow action, not a state value.
        /// </summary>
        private const string ACTION = "workflowAction";

        private readonly ProjectAreaWorkingCopy projectArea;
        private readonly WorkItemExplorer explorer;

        public AttributeContextMenuManager(ProjectAreaWorkingCopy projectArea, WorkItemExplorer explorer)
        {
            this.projectArea = projectArea;
            this.explorer = explorer;
        }

        /// <summary>
        /// The submenus of the columns' changeable attributes (Tag: the attribute); state and
        /// resolution get their items later (AddStateSubMenuItem, AddResolutionSubMenuItem).
        /// </summary>
        public List<MenuItem> GetMenuItems(List<AttributeColumn> columns)
        {
            List<MenuItem> menus = new List<MenuItem>();
            // A null column list is treated as empty, giving no menus.
            foreach (AttributeColumn column in columns ?? new List<AttributeColumn>())
            {
                Attribute attribute = column.Attribute;
                if (attribute == null)
                {
                    continue;
                }
                // State and resolution are kept even when the attribute is not bulk editable;
                // their items come later.
                bool stateOrResolution = STATE.Equals(attribute.Id) || RESOLUTION.Equals(attribute.Id);
                if (!stateOrResolution && !attribute.IsBulkEditable)
                {
                    continue;
                }
                MenuItem menu = new MenuItem { Header = attribute.Label, Tag = attribute };
                if (!stateOrResolution)
                {
                    AddValueItems(menu, attribute.Id, attribute.Id);
                    // Any other attribute whose value list yields no usable value is left out, so
                    // no empty submenu appears for it.
                    if (!menu.HasItems)
                    {
                        continue;
                    }
                }
                menus.Add(menu);
            }
            return menus;
        }

        /// <summary>The workflow actions that can be applied to the selected work items.</summary>
        public void AddStateSubMenuItem(List<WorkItemListViewItem> selectedItems, MenuItem subMenu)
        {
            subMenu.Items.Clear();
            if (selectedItems != null && selectedItems.Count > 0)
            {
                AddValueItems(subMenu, ACTION, ACTION);
            }
        }

        /// <summary>The resolutions that can be set on the selected work items.</summary>
        public void AddResolutionSubMenuItem(List<WorkItemListViewItem> selectedItems, MenuItem subMenu)
        {
            subMenu.Items.Clear();
            if (selectedItems != null && selectedItems.Count > 0)
            {
                AddValueItems(subMenu, RESOLUTION, RESOLUTION);
            }
        }

        private void AddValueItems(MenuItem menu, string valuesOf, string attributeToSet)
        {
            // A null value list adds nothing.
            foreach (SelectionListItem value in PresentationPropertiesMap.GetValueList(projectArea, valuesOf) ?? new List<SelectionListItem>())
            {
                UIItemDTO dto = value.Handle as UIItemDTO;
                // Values whose handle is not a UIItemDTO, and archived values, are not offered.
                if (dto == null || dto.IsArchived)
                {
                    continue;
                }
                MenuItem item = new MenuItem { Header = value.Label, Tag = dto };
                // Copied into a local so each item's handler keeps its own value id.
                string valueId = dto.Id;
                item.Click += delegate { ChangeAttribute(attributeToSet, valueId); };
                menu.Items.Add(item);
            }
        }

        /// <summary>Sets the value on the selected work items in the background, then reloads the list.</summary>
        private void ChangeAttribute(string attributeId, string valueId)
        {
            List<string> itemIds = new List<string>();
            // The selection is read at click time, not when the menu was built.
            foreach (WorkItemListViewItem item in explorer.GetSelectedItems())
            {
                itemIds.Add(item.ItemId);
            }
            // With no selection or no project area, no request is sent.
            if (itemIds.Count == 0 || projectArea == null)
            {
                return;
            }
            IProgressViewer viewer = new VsStatusbarProgressViewer(explorer, WorkItemUIResources.WorkItemExplorer_SHOW_WORKITEM_ACTION);
            OperationRunner<object, OperationReportDTO[]> runner = new OperationRunner<object, OperationReportDTO[]>(viewer);
            // One attribute and one value are applied to all selected ids in a single call; the
            // monitor carries progress and cancellation.
            runner.Run(
                (argument, monitor) => WorkItemClient.DefaultInstance.BulkEditWorkItems(itemIds.ToArray(), new[] { attributeId }, new[] { valueId }, projectArea.Parent, monitor),
                null,
                (argument, reports, isCancelled, error) =>
                {
                    if (isCancelled)
                    {
                        // A cancelled edit shows nothing and does not reload the list.
                        return;
                    }
                    if (error != null)
                    {
                        // On an error the list is not reloaded, so it keeps its old values.
                        ExceptionHandler.Handle(explorer, WorkItemUIResources.ERROR_TITLE, String.Format(WorkItemUIResources.ERROR_CHANGING_WORK_ITEM_ATTRIBUTE, attributeId), error);
                        return;
                    }
                    // A null report array counts as empty; after the first report that is not OK
                    // the loop stops, so at most one message appears, and the list is still
                    // reloaded.
                    foreach (OperationReportDTO report in reports ?? new OperationReportDTO[0])
                    {
                        if (report != null && report.Severity != dialogs.lightweightworkitemeditor.LightweightWorkItemEditorConstants.OK)
                        {
                            ExceptionHandler.Handle(explorer, WorkItemUIResources.ERROR_TITLE, report.Message ?? String.Format(WorkItemUIResources.ERROR_CHANGING_WORK_ITEM_ATTRIBUTE, attributeId), null);
                            break;
                        }
                    }
                    // False makes the list fetch rows again, so the edited values appear.
                    explorer.UpdateView(false);
                });
        }
    }
}
