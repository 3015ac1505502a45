/*
 * Shows a picker of categories, each with the same category icon, and records the chosen
 * `UIItemDTO` in `SelectedCategory`. Any entry whose label matches the "more" option placeholder
 * is left out of the list. Selecting an item enables the action button and unselecting disables
 * it, so the action can only run with a selection. A double-click closes the dialog with a true
 * result, and the action button reads the selection again before the base action runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using com.ibm.team.foundation.ui.usercontrols.picker;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.workitem.ui.dialogs.categorypicker
{
    /// <summary>
    /// Interaction logic for CategoryPickerDialog.xaml
    /// </summary>
    public partial class CategoryPickerDialog : RTCDialog
    {
        /// <summary>
        /// Null until an item is selected, and reset to null when the selection is cleared.
        /// </summary>
        public UIItemDTO SelectedCategory { get; set; }

        public CategoryPickerDialog(DependencyObject parent, UIItemDTO[] categories)
        {
            InitializeComponent();
            ButtonPanel.SetActionHandler(this);

            List<PickerItem> list = new List<PickerItem>();
            if (categories != null && categories.Length > 0)
            {
                Uri uri = WorkItemImagePool.GetImageUri("category_obj.gif", "Dialog/");
                // A single bitmap is loaded once and shared by every picker item.
                BitmapImage iconBitmapImage = new BitmapImage(uri);
                foreach (UIItemDTO uiItemDto in categories)
                {
                    // Skips the placeholder entry so it cannot be chosen as a category.
                    if (!uiItemDto.Label.Equals(WorkItemUIConstants.MORE_OPTION.Label))
                    {
                        PickerItem item = new PickerItem(uiItemDto.Arguments, iconBitmapImage, uiItemDto);
                        list.Add(item);
                    }
                }
            }
            // With null or empty input the picker still gets a data context, just with no items.
            PickerDataContext pickerSource = new PickerDataContext(list);

            PickerPage.InitPicker(pickerSource);
            PickerPage.Focus();
            // The dialog is parented to the caller's window before the event handlers are wired.
            WPFUtil.ParentToWin32Window(parent, this);

            PickerPage.PickerItemDoubleClicked += new EventHandler(OnFinish);
            PickerPage.PickerItemSelected += new EventHandler(PerformCategorySelected);
            PickerPage.PickerItemUnselected += new EventHandler(PerformCategoryUnselected);
        }

        private void PerformCategorySelected(object sender, EventArgs e)
        {
            ButtonPanel.EnableActionButton = true;
            SelectedCategory = PickerPage.GetSelectedItem() as UIItemDTO;
        }

        private void PerformCategoryUnselected(object sender, EventArgs e)
        {
            ButtonPanel.EnableActionButton = false;
            SelectedCategory = null;
        }

        private void OnFinish(object obj, EventArgs args)
        {
            SelectedCategory = PickerPage.GetSelectedItem() as UIItemDTO;
            // Setting `DialogResult` closes the dialog with a positive result, skipping the action
            // button.
            DialogResult = true;
        }

        public override void PerformAction()
        {
            // The selection is read again here so the stored value matches the picker at the
            // moment the action runs.
            SelectedCategory = PickerPage.GetSelectedItem() as UIItemDTO;
            base.PerformAction();
        }
    }
}
