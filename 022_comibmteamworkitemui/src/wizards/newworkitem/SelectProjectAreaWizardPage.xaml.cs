/*
 * The first page of the new work item wizard, where the user picks a project area from the shared
 * wizard context. Choosing an entry writes it to `context.ProjectArea`, and a double-click acts
 * like Next. Next reuses the forward page in the navigation journal when there is one. Otherwise
 * it builds `SelectWorkItemTypeWizardPage` and routes that page's return through this page, so
 * Finish or Cancel on later pages travels back up. Finish is enabled only while the chosen area is
 * the last one used.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.wizards.common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Navigation;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.workitem.ui.wizards.newworkitem
{
    public partial class SelectProjectAreaWizardPage : OverridePageFunction
    {
        private readonly INewWorkItemWizardContext context;
        
        public SelectProjectAreaWizardPage(INewWorkItemWizardContext context)  
        {
            KeepAlive = true;  // When going back, the page is retrieved from memory rather than reinitialised.
            InitializeComponent();
            this.context = context;
            // The list is filled before `SelectionChanged` is subscribed, so preselecting
            // `context.ProjectArea` does not run the Finish-button logic.
            ShowProjectAreas();
            projectAreasListBox.MouseDoubleClick += ProjectAreaDoubleClicked;
            projectAreasListBox.SelectionChanged += ProjectAreaSelectionChanged;
        }


        private void nextButton_Click(object sender, RoutedEventArgs e)
        {
            // `CanGoForward` is true after the user has gone back from a later page, so that page
            // is shown again instead of a new one being built.
            if (NavigationService != null && NavigationService.CanGoForward)
            {
                NavigationService.GoForward();
            }
            else
            {
                CreateWorkItemTypePage();
            }
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            OverrideOnReturn(new ReturnEventArgs<WizardResult>(WizardResult.Canceled));
        }

        private void finishButton_Click(object sender, RoutedEventArgs e) 
        {             
            OverrideOnReturn(new ReturnEventArgs<WizardResult>(WizardResult.Finished));
        }

        /// <summary>
        /// Public so the next page's `OverrideReturn` can be chained here, passing its result up to
        /// whoever opened this page.
        /// </summary>
        public void wizardPage_Return(object sender, ReturnEventArgs<WizardResult> e) 
        {             
            OverrideOnReturn(e);
        }	
			
        private void ProjectAreaDoubleClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            nextButton_Click(sender, e);
        }

        private void ProjectAreaSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // `SelectedItem` can be null when the selection is cleared. The context then gets
            // null, and that null is compared with the last-used area.
            if (projectAreasListBox.HasItems)
            {
                context.ProjectArea = (ProjectAreaWorkingCopy)projectAreasListBox.SelectedItem;
                if (context.ProjectArea != context.LastProjectAreaUsed)
                {
                    // The process has changed. Disable the Finish button to prevent finishing without the possible 
                    // process-specific pages.
                    finishButton.IsEnabled = false;
                }
                else
                {
                    finishButton.IsEnabled = true;
                }

            }
        }

        private void ShowProjectAreas()
        {
            List<ProjectAreaWorkingCopy> availablesProjectAreas = context.AvailableProjectAreas;
            if (availablesProjectAreas != null && availablesProjectAreas.Count > 0)
            {
                // A null or empty list leaves the list box unbound and the context unchanged.
                projectAreasListBox.DataContext = new ObservableCollection<ProjectAreaWorkingCopy>(availablesProjectAreas);
                projectAreasListBox.SelectedItem = context.ProjectArea;
            }
        }

        private void CreateWorkItemTypePage() 
        {             
            SelectWorkItemTypeWizardPage page = new SelectWorkItemTypeWizardPage(context);             
            page.OverrideReturn += wizardPage_Return;              
            if (NavigationService != null)
            {
                NavigationService.Navigate(page);
            }
        }
        
    }
}
