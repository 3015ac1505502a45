/*
 * Lets the user pick components from the selected workspace. The constructor disables Next, clears
 * AllComponentsFromWS and calls GetComponentsForSelection, which runs a blocking operation that
 * fetches the workspace's components and keeps only those that have a baseline. The list items are
 * created in a delegate run through the page's Dispatcher. GetComponentsComplete therefore only
 * handles cancel and error, by emptying the list and disabling Finish. Selection changes copy the
 * selected handles into SelectedComponents and enable Finish when at least one entry is chosen.
 * Finish passes the wizard data to the controller's RunBeforeOperation.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui.wizards.selectionwizard;

namespace com.ibm.team.scm.ui.wizards.addcomponent
{
    /// <summary>
    /// Interaction logic for AddComponent_Page2_2_1.xaml
    /// </summary>
    public partial class AddComponent_Page2_2_1 : RTCPage
    {
        /// <summary>
        /// Same wizard data instance the controller holds; read with an as-cast, so it is null for
        /// any other data type.
        /// </summary>
        private AddComponentWizardData data;

        public AddComponent_Page2_2_1(SelectionWizardController controller)
            : base()
        {
            this.Controller = controller;
            this.data = this.Controller.WizardData as AddComponentWizardData;
            
            InitializeComponent();

            this.ButtonPanel.SetNavigationHandler(this);
            
            ///
            /// Data binding
            ///

            this.DataContext = data;

            ///
            /// Reset behavior
            ///

            this.ButtonPanel.EnableNextButton = false;
            // Make sure the list is empty.
            data.AllComponentsFromWS.Clear();
            this.GetComponentsForSelection();
        }

        private void GetComponentsForSelection()
        {  
            // The dialog is parented to the wizard window (Controller.Parent) rather than to this
            // page.
            ProgressMonitorDialog dialog = new ProgressMonitorDialog(this.Controller.Parent, SCMUILibraryResources.FETCHING_COMPONENTS_TITLE);

            OperationRunner<ITeamRepository, object> runner = new OperationRunner<ITeamRepository, object>(dialog); 
            runner.IsBlocking = true;
            // The repository parameter receives data.Repository, but the fetch below reads the
            // repository from WorkspaceStreamPickerData.SearchCriteria.
            runner.Run(delegate(ITeamRepository repository, IProgressMonitor monitor)
            {
                
                // Ticks add up to the full 100: 10 up front, 80 for the workspace query, and 10 in
                // the finally block.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS_TITLE, /*ticks*/ 100);
                monitor.Worked(10);
                try
                {
                    List<ComponentWorkingCopy> compList = new List<ComponentWorkingCopy>();

                    List<WorkspaceComponentDTO> comps= FilesystemClient.DefaultInstance.GetComponentsForWorkspace(data.WorkspaceStreamPickerData.SearchCriteria.Repository, data.SelectedWorkspace.ItemId,
                         new SubProgressMonitor(monitor, 80)); 
                    // Components whose Baseline is null are skipped and only traced, so the list
                    // can be shorter than the workspace's component count.
                    foreach (WorkspaceComponentDTO comp in comps)
                    {
                        BaselineDTO baseline = comp.Baseline;
                        if (baseline != null)
                        {
                            ComponentWorkingCopy workingCopy = new ComponentWorkingCopy(comp.ItemId,
                                comp.Name,
                                data.WorkspaceStreamPickerData.SelectedWorkspace.Workspace,
                                data.WorkspaceStreamPickerData.SearchCriteria.Repository,
                                comp.Owner.ItemId,
                                baseline.Id,
                                baseline.Name,
                                new ComponentVisibility(comp.Visibility, comp.ProjectAreaVisibility));
                            compList.Add(workingCopy);
                        }
                        else
                        {
                            RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "AddComponent_Page2_2_1: Null baseline info for component " + comp.Name);
                        }
                    }
                    // The bound collection is changed only inside this delegate, which clears the
                    // list and refills it from compList.
                    UpdateComponentSource updateDelegate = delegate()
                    {
                        this.data.AllComponentsFromWS.Clear();
                        if (compList.Count != 0)
                        {
                            foreach (ComponentWorkingCopy comp in compList)
                            {                               
                                ListBox_ComponentDetailItem Uicomp = new ListBox_ComponentDetailItem(comp);
                                this.data.AllComponentsFromWS.Add(Uicomp);
                            }
                        }
                    };
                    // Invoke waits for the dispatcher to run the update, so the list is filled
                    // before the operation returns.
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, updateDelegate);
                }
                finally
                {
                    monitor.Worked(10);
                    monitor.Done();
                }

                // The operation has no result; the completion callback only looks at the cancel
                // and error flags.
                return null;
            }, data.Repository,
            delegate(ITeamRepository repository, object result, bool isCancelled, System.Exception error)
            {
                GetComponentsComplete(repository, result, isCancelled, error);
            });           
        }
        
        /// <summary>
        /// Async call completion
        /// </summary>
        /// <param name="repository"></param>
        /// <param name="result"></param>
        /// <param name="isCancelled"></param>
        /// <param name="error"></param>
        void GetComponentsComplete(ITeamRepository repository, object result, bool isCancelled, System.Exception error)
        {           
            try
            {
                // On success nothing is done here, because the list was already filled from inside
                // the operation.
                if (isCancelled || error != null)
                {
                    UpdateComponentSource dc = delegate()
                    {
                        this.data.AllComponentsFromWS.Clear();
                        // Disabling Finish again covers a selection made before the list was
                        // cleared.
                        ButtonPanel.EnableFinishButton = false;
                    };

                    this.Dispatcher.Invoke(DispatcherPriority.Normal, dc);

                    if (error != null)
                    {
                        ExceptionHandler.Handle(this.Controller.Parent, SCMUILibraryResources.FETCHING_COMPONENTS_TITLE, SCMUILibraryResources.FETCHING_COMPONENTS_ERROR, error);
                        ButtonPanel.EnableFinishButton = false;
                    }
                    return;
                }
            }
            catch (System.Exception e)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "AddComponent_Page2_2_1::GetComponentsComplete: error " + e);
            }
        }

        /// <summary>
        /// Parameterless callback type used to send list and button updates through
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void UpdateComponentSource();

        private void ListBox_Components_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedComponents is rebuilt from scratch on every change, so it always mirrors the
            // list box's current multi-selection.
            data.SelectedComponents.Clear();
            for (int i = 0; i < ListBox_Components.SelectedItems.Count; i++)
            {
                ListBox_ComponentDetailItem selectedComps = ListBox_Components.SelectedItems[i] as ListBox_ComponentDetailItem;
                data.SelectedComponents.Add(selectedComps.Handle);
            }

            // Finish is enabled exactly when one or more components are selected.
            if (ListBox_Components.SelectedItems.Count == 0)
                ButtonPanel.EnableFinishButton = false;
            else
                ButtonPanel.EnableFinishButton = true;
        }

        public override void Finish()
        {            
            IProgressViewer dlg = new HiddenProgressViewer();

            
            // A HiddenProgressViewer is used, so this step shows no progress dialog.
            OperationRunner<AddComponentWizardData, bool> runner = new OperationRunner<AddComponentWizardData, bool>(dlg);
            // Both casts require the controller to be an AddComponentWizardController, otherwise
            // they throw InvalidCastException. The completion is routed to the controller's
            // RunBeforeOperationCompleted.
            runner.Run(((AddComponentWizardController)Controller).RunBeforeOperation, data, ((AddComponentWizardController)Controller).RunBeforeOperationCompleted);
        }
    }
}
