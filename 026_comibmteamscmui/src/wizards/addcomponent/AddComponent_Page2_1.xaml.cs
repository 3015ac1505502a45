/*
 * Lists the baselines of the component selected in the wizard data and finishes the add with the
 * chosen one. The constructor clears the shared baseline list and starts a blocking fetch under a
 * progress dialog. The worker asks the filesystem client for that component's baselines, and
 * WorkerCompleted turns each returned BaselineDTO into a list item. Selecting an item stores it in
 * the data and toggles Finish. Finish hands the data to the controller's before-operation step
 * with a hidden progress viewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui.wizards.selectionwizard;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.itemssources;


namespace com.ibm.team.scm.ui.wizards.addcomponent
{
	/// <summary>
	/// Interaction logic for AddComponent_Page2_1.xaml
	/// </summary>

    public partial class AddComponent_Page2_1_1 : RTCPage
    {
		AddComponentWizardData data;

		public AddComponent_Page2_1_1(SelectionWizardController controller)
        {
            this.Controller = controller;
			data = Controller.WizardData as AddComponentWizardData;
            InitializeComponent();
            ButtonPanel.SetNavigationHandler(this);
			this.DataContext = data;
			// Clearing before the fetch keeps items from an earlier fill out of the list.
			data.AllBaselinesForComponent.Clear();
			this.GetBaselines();
        }
		// IMPLEMENTATION
		// GetBaselines
		private void GetBaselines()
		{
			OperationRunner<object, BaselineDTO[]> searchRunner =
				new OperationRunner<object, BaselineDTO[]>(new ProgressMonitorDialog(Controller.Parent, SCMUILibraryResources.FETCHING_COMPONENTS_TITLE));
			searchRunner.IsBlocking = true;
			searchRunner.Run(
					delegate(object nullObj, IProgressMonitor monitor)
						{
							// Progress runs on 10 units: 1 here, 8 passed to the client call
							// through a SubProgressMonitor, and 1 in the finally block.
							monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_BASELINES_MESSAGE, 10);
							monitor.Worked(1);
                            try
                            {
                                // Baselines are looked up by the ComponentId of
                                // SelectedComponentForBaseline, with null as the second argument.
                                // That selection must already be set when this page is built.
                                GetBaselinesDTO dto = FilesystemClient.DefaultInstance.GetBaselines(data.Repository, null, data.SelectedComponentForBaseline.ComponentId,
                                    new SubProgressMonitor(monitor, 8));
                                if (dto != null)
                                {
                                    // A null DTO yields null, which WorkerCompleted treats like an
                                    // empty array: nothing is added.
                                    return dto.BaselinesInRepository;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            finally
                            {
                                //several scenarios may throw exceptions - make sure to pair begin/done
                                monitor.Worked(1);
                                monitor.Done();
                            }

						},
					new object(),
					new OperationRunner<object, BaselineDTO[]>.RunCompleted(WorkerCompleted)
				);
		}
		// WorkerCompleted
		private void WorkerCompleted(object input, BaselineDTO[] baselines, bool isCancelled, Exception error)
		{
			// Cancellation and errors both leave Finish disabled and the list empty. An error is
			// first reported through ExceptionHandler.
			if (isCancelled)
			{
				ButtonPanel.EnableFinishButton = false;
				return;
			}
			if (error != null)
			{
				ExceptionHandler.Handle(Controller.Parent, SCMUILibraryResources.ADD_COMPONENT_TITLE, 
    					SCMUILibraryResources.FETCHING_BASELINES_ERROR, error);
				ButtonPanel.EnableFinishButton = false;
				return;
			}
			try
			{
				// Baselines keep the order they were returned in. Each one becomes a
				// ListBox_BaselineItem in AllBaselinesForComponent.
				if (baselines != null && baselines.Length > 0)
				{
					foreach (BaselineDTO baseline in baselines)
					{
					    ListBox_BaselineItem item = new ListBox_BaselineItem(baseline);
						data.AllBaselinesForComponent.Add(item);
					}
				}
			}
			catch (Exception e)
			{
				// A failure while filling the list is only traced as a warning. The page stays
				// open with whatever items were added before the failure.
				RTCTrace.Msg(TraceLevel.Warning, "AddComponent_Page2_1_1::WorkerCompleted error " + e);
			}
		}
		// OnSelectBaseline
		private void OnSelectBaseline(object sender, SelectionChangedEventArgs e)
		{
			// A cleared selection yields null through the 'as' cast, and that disables Finish.
			data.SelectedBaseline = ListBox_Baselines.SelectedItem as ListBox_BaselineItem;
			if (data.SelectedBaseline != null)
				ButtonPanel.EnableFinishButton = true;
			else
				ButtonPanel.EnableFinishButton = false;
		}

		// CONTROLLER METHODS
		public override void Finish()
		{
			// The add is not run here. The controller's RunBeforeOperation receives data as its
			// input, and RunBeforeOperationCompleted gets the bool result, with no visible
			// progress.
			OperationRunner<AddComponentWizardData, bool> addComponentRunner =
			   new OperationRunner<AddComponentWizardData, bool>(
				   new HiddenProgressViewer()
			     );
			addComponentRunner.Run(
				 ((AddComponentWizardController)Controller).RunBeforeOperation,
				data,
				((AddComponentWizardController)Controller).RunBeforeOperationCompleted);
		}
	}
}
