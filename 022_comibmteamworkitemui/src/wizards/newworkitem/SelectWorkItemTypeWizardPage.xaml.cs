/*
 * Lists the work item types of the context's project area so the user can pick one.
 * OperationRunner runs ComputeWorkItemTypes, which asks the work item client for the
 * "workItemType" values and turns each into a WorkItemType with its icon location.
 * UpdateWorkItemTypePage then fills the list box and preselects a type. The choice is written into
 * the shared INewWorkItemWizardContext, and Finish, Cancel and results from a project area page
 * made here all leave through OverrideOnReturn.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.workitem.ui.wizards.common;
using com.ibm.team.foundation.ui.wizards;
using System.Windows.Navigation;

namespace com.ibm.team.workitem.ui.wizards.newworkitem 
{
    /// <summary>
    /// Lets the user pick the type of the new work item
    /// </summary>
    public partial class SelectWorkItemTypeWizardPage : OverridePageFunction
    {
        private readonly INewWorkItemWizardContext context;

        public SelectWorkItemTypeWizardPage(INewWorkItemWizardContext context)
        {
            // A kept-alive instance is what GoBack from the project area page returns to, so its
            // Loaded handler can refetch for a changed area.
            this.KeepAlive = true;
            this.InitializeComponent();
            this.context = context;
            // The first fetch starts in the constructor, and Loaded only fetches again when the
            // project area has changed since leaving.
            ShowWorkItemTypes();

            this.Loaded += new RoutedEventHandler(SelectWorkItemTypeWizardPage_Loaded);
            workItemTypesListBox.MouseDoubleClick += new MouseButtonEventHandler(WorkItemTypeDoubleClicked);
            workItemTypesListBox.SelectionChanged += new SelectionChangedEventHandler(WorkItemTypeSelectionChanged);
        }

        private void backButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This records the area before leaving so Loaded can compare it with the area chosen
            // later. For example, if it is set to A and the user picks B, Loaded sees A != B and
            // refetches.
            context.LastProjectAreaUsed = context.ProjectArea;

            if (this.NavigationService != null && this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
            else
            {
                // With no back entry, as when the launcher opened this page first, a fresh project
                // area page is made whose result is forwarded through wizardPage_Return.
                this.CreateProjectAreaPage();
            }
        }

        private void cancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.OverrideOnReturn(new System.Windows.Navigation.ReturnEventArgs<WizardResult>(WizardResult.Canceled));
        }

        private void finishButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.OverrideOnReturn(new System.Windows.Navigation.ReturnEventArgs<WizardResult>(WizardResult.Finished));
        }

        private void wizardPage_Return(object sender, System.Windows.Navigation.ReturnEventArgs<WizardResult> e)
        {
            this.OverrideOnReturn(e);
        }

        private void SelectWorkItemTypeWizardPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The comparison is by reference, and a null value on the first load skips a second
            // fetch.
            if (context.LastProjectAreaUsed != null && context.LastProjectAreaUsed != context.ProjectArea)
            {
                ShowWorkItemTypes();
            }
        }

        private void WorkItemTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared while items remain, SelectedItem is null, and so
            // context.Type becomes null too.
            if (workItemTypesListBox.HasItems)
            {
                context.Type = (WorkItemType)workItemTypesListBox.SelectedItem;
            }
        }

        private void WorkItemTypeDoubleClicked(object sender, MouseButtonEventArgs e)
        {
            // A double click anywhere on the list finishes with the current type, but only if one
            // is set.
            if (context.Type != null)
            {
                this.finishButton_Click(sender, e);
            }
        }

        private void ShowWorkItemTypes()
        {
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.NewWorkItemWizard_COMPUTE_TYPE);

            OperationRunner<INewWorkItemWizardContext, List<WorkItemType>> runner = new OperationRunner<INewWorkItemWizardContext, List<WorkItemType>>(viewer);
            runner.Run(new OperationRunner<INewWorkItemWizardContext, List<WorkItemType>>.RunWithProgress(ComputeWorkItemTypes), context, new OperationRunner<INewWorkItemWizardContext, List<WorkItemType>>.RunCompleted(UpdateWorkItemTypePage));
        }

        private static List<WorkItemType> ComputeWorkItemTypes(INewWorkItemWizardContext newWorkItemcontext, IProgressMonitor monitor)
        {
            // The total is 1000 units: 700 for the fetch and 300 spread over the types. With 7
            // types, each reports 300 / 7 = 42, or 294 in all; with more than 300 types, each
            // reports 0.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.NewWorkItemWizard_COMPUTING_TYPE, 1000);
            try
            {
                IWorkItemClient client = WorkItemClient.DefaultInstance;
                // Only one attribute is requested, so exactly one set is expected; any other
                // length yields an empty list.
                UIItemSetDTO[] typeSetArray = client.GetAllValues(newWorkItemcontext.ProjectArea, null, new string[] { "workItemType" }, true, monitor);
                monitor.Worked(700);

                ProgressMonitorUtil.CheckCancel(monitor);

                List<WorkItemType> returnVal = new List<WorkItemType>();

                if (typeSetArray != null && typeSetArray.Length == 1)
                {
                    UIItemDTO[] itemDtoArray = typeSetArray[0].UiItems;
                    if (itemDtoArray != null && itemDtoArray.Length > 0)
                    {
                        int workPerItem = 300 / (itemDtoArray.Length);
                        for (int i = 0; i < itemDtoArray.Length; i++)
                        {
                            // The icon location is looked up once per type against the project
                            // area's repository.
                            System.Uri imageLocation = ImageLocationFetcher.GetImageLocation(itemDtoArray[i].IconUrl, newWorkItemcontext.ProjectArea.Parent, monitor);
                            WorkItemType type = new WorkItemType(itemDtoArray[i].Id, itemDtoArray[i].Label, imageLocation, newWorkItemcontext.ProjectArea);
                            returnVal.Add(type);
                            monitor.Worked(workPerItem);

                            ProgressMonitorUtil.CheckCancel(monitor);
                        }
                    }

                }

                return returnVal;
            }
            finally
            {
                // Calling Done in finally ends the monitor on success, cancellation and exceptions
                // alike.
                monitor.Done();
            }
        }

        private void UpdateWorkItemTypePage(INewWorkItemWizardContext newWorkItemContext, List<WorkItemType> returnVal, bool isCanceled, System.Exception error)
        {
            //Update the UI
            if (isCanceled)
            {
                // A canceled or failed load leaves the list and the finish button as they were,
                // and the error is not shown here.
                return;
            }

            if (error != null)
            {
                return;
            }

            try
            {
                // An empty result also leaves the list and the finish button untouched.
                if (returnVal != null && returnVal.Count > 0)
                {
                    System.Collections.ObjectModel.ObservableCollection<WorkItemType> workItemTypes = new System.Collections.ObjectModel.ObservableCollection<WorkItemType>(returnVal);
                    // The index is computed first, so context.Type already holds the matching
                    // instance when setting SelectedIndex raises SelectionChanged.
                    int selectIndex = SetWorkItemTypeAndGetIndex(returnVal);
                    workItemTypesListBox.DataContext = workItemTypes;
                    workItemTypesListBox.SelectedIndex = selectIndex;
                    finishButton.IsEnabled = true;
                }
            }
            catch (System.Exception ex)
            {
                // Failures while updating the controls are only traced as warnings.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "SelectWorkItemTypeWizardPage::UpdateWorkItemTypePage: error " + ex);
            }
        }

        private int SetWorkItemTypeAndGetIndex(List<WorkItemType> types)
        {
            int selectIndex;

            if (types != null && types.Count > 0)
            {
                // This keeps an earlier choice across refetches. The Equals match is swapped for
                // the instance from the new list, so the list box selection and context.Type are
                // the same object.
                if (context.Type != null)
                {
                    foreach (WorkItemType type in types)
                    {
                        if (type.Equals(context.Type))
                        {
                            context.Type = type;
                            selectIndex = types.IndexOf(type);
                            return selectIndex;
                        }
                    }
                }

                // With no earlier choice, a type whose identifier is "defect" is preferred. For
                // example, for the list [task, defect, story] this returns 1.
                foreach (WorkItemType type in types)
                {
                    if (type.Identifier.Equals("defect"))
                    {
                        context.Type = type;
                        selectIndex = types.IndexOf(type);
                        return selectIndex;
                    }
                }

                context.Type = types[0];
                return 0;
            }
            else
            {
                // -1 is the list box value for no selection.
                return -1;
            }
        }
        private void CreateProjectAreaPage()
        {
            // This works like the launcher's page creation, but the result is forwarded to this
            // page's own OverrideReturn.
            SelectProjectAreaWizardPage newPage = new SelectProjectAreaWizardPage(context);
            newPage.OverrideReturn += new ReturnEventHandler<WizardResult>(wizardPage_Return);
                if (this.NavigationService != null)
                this.NavigationService.Navigate(newPage);
        }

    }
}
