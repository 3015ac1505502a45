/*
 * Builds the entries of a links tab's add-item context menu from three link-type tables, each
 * looked up for the editor data's project area and keyed by string with an EditorLinksDataFields
 * value. Every entry that passes the checks becomes a MenuItem whose Command and command binding
 * come from a new handler built from the parent, the item id, the project area and that field.
 * Source-type keys come first, each followed at once by the target-type entry with the same key.
 * Next come target-only keys, and then, after a separator, the add-related entries. The second
 * overload runs the same passes but keeps only the keys in a filter list, unless that list is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.editors.openworkitem;
using com.ibm.team.workitem.ui.editors.presentation;
using com.ibm.team.workitem.ui.editors.widgets;
using com.ibm.team.workitem.ui.operationhandlers;

namespace com.ibm.team.workitem.ui.editors.utils
{
    /// <summary>
	/// Utilities for LinksTab's add item context menu.
	/// <since>4.0.6</since>
	/// </summary>
	public class EditorLinksTabContextMenuUtil
    {
        /// <summary>
        /// Add items to the given ContextMenu
        /// </summary>
        /// <param name="parent">the parent of this context Menu</param>
        /// <param name="contextMenu">the context menu to add to</param>
        /// <param name="data">the data used to fill the action</param>
        public static void AddLinksTreeViewContextMenu(DependencyObject parent, ContextMenu contextMenu, OpenWorkItemEditorData data)
        {
            // Both tables are read again on every call, so the menu reflects whatever the
            // presentation returns for this project area at the time the menu is built; the true
            // argument is passed through unchanged.
            Dictionary<string, EditorLinksDataFields> sourceTypesHeaderInformation = WorkItemEditorPresentation.DefaultInstance.GetLinkSourceTypesHeaderInformation(data.ProjectArea, true);
            Dictionary<string, EditorLinksDataFields> targetTypesHeaderInformation = WorkItemEditorPresentation.DefaultInstance.GetLinkTargetTypesHeaderInformation(data.ProjectArea, true);
            // A null or empty source table skips this pass entirely; target-only entries are still
            // considered by the next pass.
            if (sourceTypesHeaderInformation != null && sourceTypesHeaderInformation.Count > 0)
            {
                Dictionary<string, EditorLinksDataFields>.KeyCollection keyColl = sourceTypesHeaderInformation.Keys;
                if (keyColl != null)
                {
                    foreach (string s in keyColl)
                    {
                        EditorLinksDataFields field = sourceTypesHeaderInformation[s];
                        // Only entries whose ItemType is "WorkItem" or null get a menu item; for
                        // any other type this key adds no source item, yet the target lookup below
                        // still runs for the same key.
                        if (field.ItemType == "WorkItem" || field.ItemType == null)
                        {
                            MenuItem menuItem = new MenuItem();
                            // A separate handler is created for each menu item, so each item
                            // carries its own Command and Binding tied to this field.
                            LinksTabAddItemsMenuHandler sourceAddItemsMenuHandler = new LinksTabAddItemsMenuHandler(parent, data.ItemId, data.ProjectArea, field);
                            menuItem.Header = field.DisplayName;
                            menuItem.IsEnabled = true;
                            menuItem.Command = sourceAddItemsMenuHandler.Command;
                            // Invoking the command passes the whole editor data object as its
                            // parameter.
                            menuItem.CommandParameter = data;
                            System.Windows.Controls.Image image = WorkItemImagePool.GetImageFromIconUrl(field.IconUrl);
                            menuItem.Icon = image;
                            // The handler's Binding goes on the item's own CommandBindings rather
                            // than on the context menu, so adding or removing the item brings its
                            // binding with it.
                            menuItem.CommandBindings.Add(sourceAddItemsMenuHandler.Binding);
                            contextMenu.Items.Add(menuItem);
                        }

                        // A target entry sharing the source key is placed directly after the
                        // source item. For example, if key "k" is in both tables, the menu gets
                        // the source item for "k" and then the target item for "k"; the target
                        // pass below skips "k" because it is in the source table, so "k" never
                        // gets a duplicate target item.
                        if (targetTypesHeaderInformation != null && targetTypesHeaderInformation.ContainsKey(s))
                        {
                            // The field variable is reused, so from here on it refers to the
                            // target entry, and its own ItemType decides whether the target item
                            // is added.
                            field = targetTypesHeaderInformation[s];
                            if (field.ItemType == "WorkItem" || field.ItemType == null)
                            {
                                MenuItem menuItem = new MenuItem();
                                LinksTabAddItemsMenuHandler targetAddItemsMenuHandler = new LinksTabAddItemsMenuHandler(parent, data.ItemId, data.ProjectArea, field);
                                menuItem.Header = field.DisplayName;
                                menuItem.IsEnabled = true;
                                menuItem.Command = targetAddItemsMenuHandler.Command;
                                menuItem.CommandParameter = data;
                                System.Windows.Controls.Image image = WorkItemImagePool.GetImageFromIconUrl(field.IconUrl);
                                menuItem.Icon = image;
                                menuItem.CommandBindings.Add(targetAddItemsMenuHandler.Binding);
                                contextMenu.Items.Add(menuItem);
                            }
                        }
                    }
                }
            }
            // This second pass adds the target keys that had no matching source key.
            if (targetTypesHeaderInformation != null && targetTypesHeaderInformation.Count > 0)
            {
                Dictionary<string, EditorLinksDataFields>.KeyCollection keyColl = targetTypesHeaderInformation.Keys;
                if (keyColl != null && keyColl.Count > 0)
                {
                    foreach (string s in keyColl)
                    {
                        // The check requires a non-null source table, so when the source lookup
                        // returned null this pass adds nothing. For example, a null source table
                        // and a target table with three work-item keys give no items from either
                        // pass.
                        if (sourceTypesHeaderInformation != null && !sourceTypesHeaderInformation.ContainsKey(s))
                        {
                            EditorLinksDataFields field = targetTypesHeaderInformation[s];
                            if (field.ItemType == "WorkItem" || field.ItemType == null)
                            {
                                MenuItem menuItem = new MenuItem();
                                LinksTabAddItemsMenuHandler sourceAddItemsMenuHandler = new LinksTabAddItemsMenuHandler(parent, data.ItemId, data.ProjectArea, field);
                                menuItem.Header = field.DisplayName;
                                menuItem.IsEnabled = true;
                                menuItem.Command = sourceAddItemsMenuHandler.Command;
                                menuItem.CommandParameter = data;
                                menuItem.CommandBindings.Add(sourceAddItemsMenuHandler.Binding);
                                System.Windows.Controls.Image image = WorkItemImagePool.GetImageFromIconUrl(field.IconUrl);
                                menuItem.Icon = image;
                                contextMenu.Items.Add(menuItem);
                            }
                        }
                    }
                }
            }
            // The add-related table is fetched only after both link passes, and its items always
            // come last in the menu.
            Dictionary<string, EditorLinksDataFields> addRelatedTypesInformation = WorkItemEditorPresentation.DefaultInstance.GetAddRelatedTypesInformation(data.ProjectArea, true);
            if (addRelatedTypesInformation != null && addRelatedTypesInformation.Count > 0)
            {
                Dictionary<string, EditorLinksDataFields>.KeyCollection keyColl = addRelatedTypesInformation.Keys;
                // Returning here ends the method with no separator added; since nothing follows
                // this block, the effect is the same as skipping it.
                if (keyColl == null)
                {
                    return;
                }

                // The separator is added whenever the related table has entries, even if the link
                // passes above added nothing, in which case the menu starts with it.
                Separator separator = new Separator();
                contextMenu.Items.Add(separator);
                foreach (string s in keyColl)
                {
                    EditorLinksDataFields field = addRelatedTypesInformation[s];
                    // Unlike the link items, related entries have no ItemType check and no
                    // CommandParameter, so every key in this table yields an item and its command
                    // receives a null parameter.
                    MenuItem menuItem = new MenuItem();
                    RelatedChangeRequestHandler relChangeRequestHandler = new RelatedChangeRequestHandler(parent, data.ItemId, data.ProjectArea, field);
                    menuItem.Header = field.DisplayName;
                    menuItem.IsEnabled = true;
                    menuItem.Command = relChangeRequestHandler.Command;
                    menuItem.CommandBindings.Add(relChangeRequestHandler.Binding);
                    System.Windows.Controls.Image image = WorkItemImagePool.GetImageFromIconUrl(field.IconUrl);
                    menuItem.Icon = image;
                    contextMenu.Items.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Same as the overload above, except that each pass skips any key not in filteredList; an
        /// empty list disables the filter. The list must not be null, because its Count is read for
        /// every key. For example, with filteredList holding "a" and source keys "a" and "b", only
        /// the items for "a" are added.
        /// </summary>
        public static void AddLinksTreeViewContextMenu(DependencyObject parent, ContextMenu contextMenu, OpenWorkItemEditorData data, List<string> filteredList)
        {
            Dictionary<string, EditorLinksDataFields> sourceTypesHeaderInformation = WorkItemEditorPresentation.DefaultInstance.GetLinkSourceTypesHeaderInformation(data.ProjectArea, true);
            Dictionary<string, EditorLinksDataFields> targetTypesHeaderInformation = WorkItemEditorPresentation.DefaultInstance.GetLinkTargetTypesHeaderInformation(data.ProjectArea, true);
            if (sourceTypesHeaderInformation != null && sourceTypesHeaderInformation.Count > 0)
            {
                Dictionary<string, EditorLinksDataFields>.KeyCollection keyColl = sourceTypesHeaderInformation.Keys;
                if (keyColl != null)
                {
                    foreach (string s in keyColl)
                    {
                        // The filter compares the table key, not the display name. The matching
                        // target entry is checked inside this block, so it is filtered by the same
                        // key.
                        if (filteredList.Count <= 0 || filteredList.Contains(s) == true)
                        {
                            EditorLinksDataFields field = sourceTypesHeaderInformation[s];
                            if (field.ItemType == "WorkItem" || field.ItemType == null)
                            {
                                MenuItem menuItem = new MenuItem();
                                LinksTabAddItemsMenuHandler sourceAddItemsMenuHandler = new LinksTabAddItemsMenuHandler(parent, data.ItemId, data.ProjectArea, field);
                                menuItem.Header = field.DisplayName;
                                menuItem.IsEnabled = true;
                                menuItem.Command = sourceAddItemsMenuHandler.Command;
                                menuItem.CommandParameter = data;
                                System.Windows.Controls.Image image = WorkItemImagePool.GetImageFromIconUrl(field.IconUrl);
                                menuItem.Icon = image;
                                menuItem.CommandBindings.Add(sourceAddItemsMenuHandler.Binding);
                                contextMenu.Items.Add(menuItem);
                            }
                            // This nested target lookup follows the same pairing as the first
                            // overload: target items for keys shared with the source table are
                            // only added here, directly after their source item.
                            if (targetTypesHeaderInformation != null && targetTypesHeaderInformation.ContainsKey(s))
                            {
                                field = targetTypesHeaderInformation[s];
                                if (field.ItemType == "WorkItem" || field.ItemType == null)
                                {
                                    MenuItem menuItem = new MenuItem();
                                    LinksTabAddItemsMenuHandler targetAddItemsMenuHandler = new LinksTabAddItemsMenuHandler(parent, data.ItemId, data.ProjectArea, field);
                                    menuItem.Header = field.DisplayName;
                                    menuItem.IsEnabled = true;
                                    menuItem.Command = targetAddItemsMenuHandler.Command;
                                    menuItem.CommandParameter = data;
                                    System.Windows.Controls.Image image = WorkItemImagePool.GetImageFromIconUrl(field.IconUrl);
                                    menuItem.Icon = image;
                                    menuItem.CommandBindings.Add(targetAddItemsMenuHandler.Binding);
                                    contextMenu.Items.Add(menuItem);
                                }
                            }
                        }
                    }
                }
            }
            if (targetTypesHeaderInformation != null && targetTypesHeaderInformation.Count > 0)
            {
                Dictionary<string, EditorLinksDataFields>.KeyCollection keyColl = targetTypesHeaderInformation.Keys;
                if (keyColl != null && keyColl.Count > 0)
                {
                    foreach (string s in keyColl)
                    {
                        // Target-only keys are filtered the same way before the source-table
                        // check.
                        if (filteredList.Count <= 0 || filteredList.Contains(s) == true)
                        {
                            if (sourceTypesHeaderInformation != null && !sourceTypesHeaderInformation.ContainsKey(s))
                            {
                                EditorLinksDataFields field = targetTypesHeaderInformation[s];
                                if (field.ItemType == "WorkItem" || field.ItemType == null)
                                {
                                    MenuItem menuItem = new MenuItem();
                                    LinksTabAddItemsMenuHandler sourceAddItemsMenuHandler = new LinksTabAddItemsMenuHandler(parent, data.ItemId, data.ProjectArea, field);
                                    menuItem.Header = field.DisplayName;
                                    menuItem.IsEnabled = true;
                                    menuItem.Command = sourceAddItemsMenuHandler.Command;
                                    menuItem.CommandParameter = data;
                                    menuItem.CommandBindings.Add(sourceAddItemsMenuHandler.Binding);
                                    System.Windows.Controls.Image image = WorkItemImagePool.GetImageFromIconUrl(field.IconUrl);
                                    menuItem.Icon = image;
                                    contextMenu.Items.Add(menuItem);
                                }
                            }
                        }
                    }
                }
            }
            Dictionary<string, EditorLinksDataFields> addRelatedTypesInformation = WorkItemEditorPresentation.DefaultInstance.GetAddRelatedTypesInformation(data.ProjectArea, true);
            if (addRelatedTypesInformation != null && addRelatedTypesInformation.Count > 0)
            {
                Dictionary<string, EditorLinksDataFields>.KeyCollection keyColl = addRelatedTypesInformation.Keys;
                if (keyColl == null)
                {
                    return;
                }

                // The separator is added before the filter is checked, so a filter that excludes
                // every related key leaves a separator as the last menu entry.
                Separator separator = new Separator();
                contextMenu.Items.Add(separator);
                foreach (string s in keyColl)
                {
                    // An empty filter list lets every related key through, matching the two link
                    // passes above.
                    if (filteredList.Count <= 0 || filteredList.Contains(s) == true)
                    {
                        EditorLinksDataFields field = addRelatedTypesInformation[s];
                        MenuItem menuItem = new MenuItem();
                        RelatedChangeRequestHandler relChangeRequestHandler = new RelatedChangeRequestHandler(parent, data.ItemId, data.ProjectArea, field);
                        menuItem.Header = field.DisplayName;
                        menuItem.IsEnabled = true;
                        menuItem.Command = relChangeRequestHandler.Command;
                        menuItem.CommandBindings.Add(relChangeRequestHandler.Binding);
                        System.Windows.Controls.Image image = WorkItemImagePool.GetImageFromIconUrl(field.IconUrl);
                        menuItem.Icon = image;
                        contextMenu.Items.Add(menuItem);
                    }
                }
            }
        }
    }
}
