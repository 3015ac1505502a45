using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wizards;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.workitem.ui.wizards.createworkitemcopy
{
    public partial class CreateWorkItemCopySelectAttributesPage : RTCPage
    {
        private readonly CreateWorkItemCopyWizardData data;
        /// <summary>
        /// This collection is the list box source and gets the items in sorted order, so the
        /// display order matches the sort.
        /// </summary>
        private readonly com.ibm.team.foundation.ui.WorkerThreadObservableCollection<AttributeListItem> listBoxContextList;

        internal CreateWorkItemCopySelectAttributesPage(CreateWorkItemCopyWizardController controller,
            CreateWorkItemCopyWizardData wizardData)
            : base(controller.DialogTitle, controller)
        {
            this.InitializeComponent();
            this.data = wizardData;
            this.ButtonPanel.SetNavigationHandler(this);

            // Setup the page buttons
            this.ButtonPanel.EnableNextButton = false;
            this.ButtonPanel.EnableFinishButton = true;
            this.ButtonPanel.EnableBackButton = true;
            this.listBoxContextList = new com.ibm.team.foundation.ui.WorkerThreadObservableCollection<AttributeListItem>();
            // Runs in the constructor, so the list and its initial selection are in place before
            // the page is shown.
            this.SetDatainContext(wizardData.Attributes);
        }

        /// <summary>
        /// The Select All button was selected so update the selected field for all boolean value fields.
        /// </summary>
        /// <param name="sender">Object that represents the user interface (UI) element that raised the event.</param>
        /// <param name="e">Describes the <see cref="RoutedEventArgs"/> used in general
        /// routed events.</param>
        private void OnSelectAllButtonClick(object sender, RoutedEventArgs e)
        {
            this.AttributesListBox.SelectAll();
        }

        /// <summary>
        /// The Select None button was selected so mark all fields are not selected.
        /// </summary>
        /// <param name="sender">Object that represents the user interface (UI) element that raised the event.</param>
        /// <param name="e">Describes the <see cref="RoutedEventArgs"/> used in general
        /// routed events.</param>
        private void OnDeSelectAllButtonClick(object sender, RoutedEventArgs e)
        {
            this.AttributesListBox.UnselectAll();
        }

        private void SetDatainContext(List<AttributeListItem> attributes)
        {
            // With no attributes a single disabled placeholder item shows the message, and the
            // whole button panel is disabled, so neither Finish nor Back can be used.
            if (attributes == null || attributes.Count <= 0)
            {
                this.listBoxContextList.Add(new AttributeListItem() { DisplayLabel = com.ibm.team.workitem.ui.resources.WorkItemUIResources.CreateCopyWizard_NoAttributes_Message });
                this.AttributesListBox.IsEnabled = false;
                this.ButtonPanel.IsEnabled = false;
                this.AttributesListBox.ItemsSource = this.listBoxContextList;
            }
            else
            {
                try
                {
                    // A failed sort is only traced; the attributes are then listed in whatever
                    // order the list holds.
                    attributes.Sort(new AttributeListItemComparer());
                }
                catch (Exception ar)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, ar.Message);
                }

                foreach (AttributeListItem workItemItem in attributes)
                {
                    this.listBoxContextList.Add(workItemItem);
                }

                // ItemsSource is set before selecting, since SelectedItems can only hold items the
                // list box already contains.
                this.AttributesListBox.ItemsSource = this.listBoxContextList;
                foreach (AttributeListItem value in attributes)
                {
                    if (value.IsChecked)
                    {
                        this.AttributesListBox.SelectedItems.Add(value);
                    }
                }
			}
     	}

        private void CreateTypePage()
        {
            CreateWorkItemCopySelectTypePage s = new CreateWorkItemCopySelectTypePage(base.Controller as CreateWorkItemCopyWizardController, this.data);
            if (this.NavigationService != null)
            {
                this.NavigationService.Navigate(s);
            }
        }

        /// <summary>
        /// The Finish button was selected so return to the calling routine to process the save
        /// </summary>
        public override void Finish()
        {
            this.data.IsFinished = true;
            // Attributes is cleared and refilled with only the selected items, so after Finish it
            // holds the chosen attributes, not the full list; an empty selection leaves it empty.
            this.data.Attributes.Clear();
            System.Collections.IList items = this.AttributesListBox.SelectedItems;
            if (items != null)
            {
                foreach (Object item in items)
                {
                    // The type check skips anything that is not an AttributeListItem.
                    if (item is AttributeListItem)
                    {
                        this.data.Attributes.Add(item as AttributeListItem);
                    }

                }
            }

            WizardReturnEventArgs returnEventArgs = new WizardReturnEventArgs(WizardResult.Finish, this.data);
            this.Controller.OnReturn(this, returnEventArgs);
        }

        public override void GoBack()
        {
            // Without back history, as when this page is the first one, a new type page is created
            // so Back still works.
            if (this.NavigationService != null && this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                this.CreateTypePage();
            }
        }

        /// <summary>
        /// Items with an empty or null DisplayLabel sort first; a null item compares equal to
        /// anything.
        /// </summary>
        private class AttributeListItemComparer : IComparer<AttributeListItem>
        {
            /// <summary>
            /// Compares two strings on the Long Name (DisplayLabel)
            /// </summary>
            /// <param name="x">AttributeListItem</param>
            /// <param name="y">AttributeListItem</param>
            /// <returns>returns an integer</returns>
            public int Compare(AttributeListItem x, AttributeListItem y)
            {
                if (x == null || y == null)
                {
                    // Error entering compare
                    return 0;
                }

                // When both labels are empty this still returns -1 rather than 0.
                if (String.IsNullOrEmpty(x.DisplayLabel))
                {
                    return -1;
                }
                if (String.IsNullOrEmpty(y.DisplayLabel))
                {
                    return 1;
                }
                return String.Compare(x.DisplayLabel, y.DisplayLabel);
            }
        }
   }

}
