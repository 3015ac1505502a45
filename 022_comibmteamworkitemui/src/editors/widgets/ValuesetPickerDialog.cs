/*
 * A dialog for picking one value of an attribute. It lays out a filter box on top, the button
 * panel at the bottom and the value list in between. When the dialog raises Loaded, a background
 * operation asks WorkItemClient for the attribute's value set, using the item id, the type id and
 * the project area. On success, the values are cached in `values` and shown. Typing in the filter
 * only re-filters that cached list; it never fetches again. The action copies the list's selection
 * into `selected`, and the two getters return it after the dialog has closed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.process.common;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// Lets the user pick one value of an attribute whose values a value set provider computes
    /// (for the work item, or for a new work item of the type): the values are fetched when the
    /// dialog opens, and a filter narrows them by label.
    /// </summary>
    public class ValuesetPickerDialog : RTCDialog
    {
        private readonly string attributeId;
        private readonly ProjectAreaWorkingCopy projectArea;
        private readonly string typeId;
        private readonly string itemId;
        private readonly TextBox filterBox = new TextBox { Margin = new Thickness(0, 0, 0, 6) };
        private readonly ListBox valueList = new ListBox { DisplayMemberPath = "Label", MinHeight = 200 };
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();
        /// <summary>
        /// This starts empty rather than null, so ShowValues can run safely if the user types in
        /// the filter before the fetch has completed; the list then stays empty.
        /// </summary>
        private List<UIItemDTO> values = new List<UIItemDTO>();
        private UIItemDTO selected;

        public ValuesetPickerDialog(DependencyObject parent, string attributeLabel, string attributeId, ProjectAreaWorkingCopy projectArea, string typeId, string itemId)
            : base(parent)
        {
            this.attributeId = attributeId;
            this.projectArea = projectArea;
            this.typeId = typeId;
            this.itemId = itemId;
            Title = attributeLabel;
            Width = 360;
            Height = 420;
            DockPanel panel = new DockPanel { Margin = new Thickness(10), LastChildFill = true };
            DockPanel.SetDock(filterBox, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(filterBox);
            panel.Children.Add(buttons);
            // The list is added last so that LastChildFill gives it all the space left between the
            // filter box and the buttons; adding it earlier would change the layout.
            panel.Children.Add(valueList);
            Content = panel;
            buttons.SetActionHandler(this);
            // The action button stays disabled until a row is selected, and the SelectionChanged
            // handler below keeps it in step with the selection.
            buttons.EnableActionButton = false;
            valueList.SelectionChanged += delegate { buttons.EnableActionButton = valueList.SelectedItem != null; };
            valueList.MouseDoubleClick += delegate
            {
                // A double-click on empty space in the list leaves SelectedItem null; this check
                // means such a click does nothing.
                if (valueList.SelectedItem != null)
                {
                    PerformAction();
                }
            };
            filterBox.TextChanged += delegate { ShowValues(); };
            // The fetch starts on Loaded, not in the constructor. Each Loaded event starts a new
            // fetch, which replaces the cached values when it completes.
            Loaded += delegate { FetchValues(); };
        }

        /// <summary>The label of the chosen value (null when none was chosen).</summary>
        public string GetSelectedLabel()
        {
            return selected != null ? selected.Label : null;
        }

        /// <summary>The chosen value (null when none was chosen).</summary>
        public UIItemDTO GetSelectedItem()
        {
            return selected;
        }

        public override void PerformAction()
        {
            // `selected` is written only here, so closing the dialog any other way leaves both
            // getters returning null.
            selected = valueList.SelectedItem as UIItemDTO;
            base.PerformAction();
        }

        private void FetchValues()
        {
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES);
            OperationRunner<object, ValueSetDTO> runner = new OperationRunner<object, ValueSetDTO>(viewer);
            runner.Run(
                (argument, monitor) => WorkItemClient.DefaultInstance.getValueSet(attributeId, itemId, typeId, projectArea, monitor),
                null,
                (argument, result, isCancelled, error) =>
                {
                    // A cancelled fetch leaves `values` untouched, which means an empty list on
                    // the first fetch.
                    if (isCancelled)
                    {
                        return;
                    }
                    if (error != null)
                    {
                        ExceptionHandler.Handle(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, error);
                        return;
                    }
                    // A null result or a null ValueSet gives an empty list. Otherwise the array is
                    // copied into a new list that the filter works on.
                    values = new List<UIItemDTO>(result != null && result.ValueSet != null ? result.ValueSet : new UIItemDTO[0]);
                    ShowValues();
                });
        }

        private void ShowValues()
        {
            string filter = filterBox.Text.Trim();
            // An empty or all-blank filter shows the cached list itself. Otherwise FindAll builds
            // a new list of case-insensitive substring matches: for example, the filter "hi" keeps
            // "High" but drops "Low". A value whose Label is null never matches a non-empty
            // filter.
            List<UIItemDTO> shown = filter.Length == 0
                ? values
                : values.FindAll(value => value.Label != null && value.Label.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0);
            valueList.ItemsSource = shown;
        }
    }
}
