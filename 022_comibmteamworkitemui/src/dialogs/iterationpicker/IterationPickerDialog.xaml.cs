using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols.picker;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.dialogs.iterationpicker
{
	/// <summary>
	/// Dialog for picking an iteration defined in a project area
	/// </summary>
	public partial class IterationPickerDialog
	{
        /// <summary>Constructor</summary>
        /// <param name="parent">Parent WPF Window</param>
        /// <param name="iterations">Work Item (aka "Plans") iterations to show</param>
		public IterationPickerDialog(DependencyObject parent, UIItemDTO[] iterations)
		{
			// InitializeComponent must run before ButtonPanel and PickerPage are used, because it
			// creates them from the XAML.
			InitializeComponent();
			ButtonPanel.SetActionHandler(this);
			
			List<PickerItem> items = new List<PickerItem>();
            // A null or empty array yields an empty picker and no image is loaded.
            if (iterations != null && iterations.Length > 0)
            {
				// One bitmap is created and shared by all items instead of being loaded once per
				// item.
				Uri uri = WorkItemImagePool.GetImageUri("milestone_obj.gif", "Dialog/");
				BitmapImage image = new BitmapImage(uri);
				foreach (UIItemDTO iterationItem in iterations)
				{
					//don't add the "More..." option here
					if (!iterationItem.Label.Equals(WorkItemUIConstants.MORE_OPTION.Label))
					{
						PickerItem pickerItem = new PickerItem(iterationItem.Label, image, iterationItem);
						items.Add(pickerItem);
					}
				}
			}				

			PickerDataContext context = new PickerDataContext(items);
			PickerPage.InitPicker(context);
			PickerPage.Focus();
			
			//parent the dialog to the ui used to open it
            WPFUtil.ParentToWin32Window(parent, this);			

			// Double-clicking accepts the current item at once, skipping the action button.
			PickerPage.PickerItemDoubleClicked += OnFinish;
			PickerPage.PickerItemSelected += PerformIterationSelected;
			PickerPage.PickerItemUnselected += PerformIterationUnselected;
		}

		private void PerformIterationSelected(object sender, EventArgs e)
		{
			// The action button is enabled only while an item is selected, which keeps
			// PerformAction from running with nothing chosen.
			ButtonPanel.EnableActionButton = true;
            SelectedIteration = PickerPage.GetSelectedItem() as UIItemDTO;
		}

		private void PerformIterationUnselected(object sender, EventArgs e)
		{
			ButtonPanel.EnableActionButton = false;
            SelectedIteration = null;
		}

		private void OnFinish(object obj, EventArgs args)
		{
            SelectedIteration = PickerPage.GetSelectedItem() as UIItemDTO;
            DialogResult = true;
		}

		/*
		 * overridden from Dialog
		 * */
		public override void PerformAction()
		{
            // The selection is read again here so the result reflects the picker's state at the
            // moment of confirming.
            SelectedIteration = PickerPage.GetSelectedItem() as UIItemDTO;
			base.PerformAction();
		}

        /// <summary>Gets or sets the UIItemDTO for selected iteration from the list</summary>
        public UIItemDTO SelectedIteration { get; set; }
    }
}
