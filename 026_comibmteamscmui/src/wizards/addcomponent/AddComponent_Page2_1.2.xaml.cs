/*
 * Builds the component list for this wizard page. On construction it clears the wizard data's
 * AllComponentsForBaseline and runs a blocking operation that fetches every component in the
 * repository and looks up display details for each component's owner. Owners are split into
 * process areas (project or team areas) and users, each kept once by item id. Their details are
 * stored in processAreaOwners and userOwners. WorkerCompleted then pairs each component with its
 * owner's name and adds it to the bound list, so it relies on the operation having filled those
 * two fields first. Selecting a list entry records it as the selected component and toggles the
 * Next button.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.scm.ui.wizards.selectionwizard;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.ui.wizards.addcomponent
{
    /// <summary>
    /// Interaction logic for AddComponent_Page2_1.xaml
    /// </summary>
    public partial class AddComponent_Page2_1 : RTCPage
    {
        /// <summary>
        /// Wizard data shared with the controller and the other pages; it is null if the
        /// controller's WizardData is not an AddComponentWizardData, because it is read with an
        /// as-cast.
        /// </summary>
        private AddComponentWizardData data;

        public AddComponent_Page2_1(SelectionWizardController controller) : base()
        {
            this.Controller = controller;
            this.data = this.Controller.WizardData as AddComponentWizardData;

            InitializeComponent();

            ///
            /// Data binding
            ///

            this.DataContext = data;

            this.ButtonPanel.SetNavigationHandler(this);


            /// 
            /// Get the UI Items for Page 2
            ///
            this.data.AllComponentsForBaseline.Clear();

            // The progress dialog is owned by this page and is driven by the monitor passed into
            // the operation below.
            ProgressMonitorDialog dialog = new ProgressMonitorDialog(this, SCMUILibraryResources.FETCHING_COMPONENTS_TITLE);

            OperationRunner<Object, List<ScmComponent>> runner = new OperationRunner<Object, List<ScmComponent>>(dialog); 
            // Blocking mode is set before Run, so the runner already has it when the fetch starts.
            runner.IsBlocking = true;
            runner.Run((Object nullObj, IProgressMonitor monitor) =>
            {
                // The budget is 100 ticks, but this operation reports 10 + 20 + 20 + 20 + 10 = 80
                // of them, so the bar stops short of full before Done is called.
                monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS_MESSAGE, /*ticks*/ 100);
                try
                {
                    monitor.Worked(10);
                    List<ScmComponent> components = ScmClient.DefaultInstance.GetAllComponentsInRepository(data.Repository, new SubProgressMonitor(monitor, 20));
                    // need to get the component owners
                    List<ProcessAreaWorkingCopy> ownersPA = new List<ProcessAreaWorkingCopy>();

                    List<string> ownersUsers = new List<string>();
                    // Collects distinct owners in two lists, using a linear scan of the list built
                    // so far; for three components owned by the same team area, only one
                    // ProcessAreaWorkingCopy is added.
                    foreach (ScmComponent comp in components)
                    {
                        ScmHandle owner = comp.Owner;
                        // Owners whose item type is a project area or team area go to the
                        // process-area list; every other owner type is treated as a user id.
                        if (owner.ItemType.Equals(ProcessAreaWorkingCopy.PROJECT_AREA) || owner.ItemType.Equals(ProcessAreaWorkingCopy.TEAM_AREA))
                        {                            
                            bool found = false;
                            foreach(ProcessAreaWorkingCopy pa in ownersPA)
                            {
                                if (pa.ItemId.Equals(comp.Owner.ItemId))
                                    found = true;
                            }
                            if (!found)
                            {
                                String type = comp.Owner.ItemType;
                                ProcessAreaWorkingCopy pWorkingCopy = new ProcessAreaWorkingCopy(comp.Owner.ItemId, data.Repository, type);
                                ownersPA.Add(pWorkingCopy);
                            }
                        }
                        else
                        {
                            bool found = false;
                            foreach (String user in ownersUsers)
                            {
                                if (user.Equals(comp.Owner.ItemId))
                                    found = true;                                
                            }
                            if (!found)
                            {
                                ownersUsers.Add(comp.Owner.ItemId);
                            }
                        }
                    }                    
                    // These assignments are the only place the owner fields get data, and
                    // WorkerCompleted reads them when it builds the list items.
                    processAreaOwners = ScmClient.DefaultInstance.GetProcessAreaDetailsForComponentOwners(data.Repository, ownersPA, new SubProgressMonitor(monitor, 20));
                    userOwners = ScmClient.DefaultInstance.GetUserDetailsForComponentOwners(data.Repository, ownersUsers, new SubProgressMonitor(monitor, 20));
                    return components;
                }
                finally
                {
                    // Runs even if a fetch throws, so the monitor is always closed before the
                    // error reaches WorkerCompleted.
                    monitor.Worked(10);
                    monitor.Done();
                }
            }, new Object(), WorkerCompleted);        
        }

        /// <summary>
        /// Owner details filled by the fetch operation; they start empty, so if the fetch fails the
        /// components simply get no owner name.
        /// </summary>
        private List<ComponentOwnerWorkingCopy> processAreaOwners = new List<ComponentOwnerWorkingCopy>();
        private List<ComponentOwnerWorkingCopy> userOwners = new List<ComponentOwnerWorkingCopy>( );
        /// <summary>
        /// The methods that gets called when async call is completed.
        /// </summary>
        /// <param name="input">the input passed to the async call</param>
        /// <param name="components">results returned from the async call.</param>
        /// <param name="isCancelled">was cancel called </param>
        /// <param name="error">the exception if there was one</param>
        private void WorkerCompleted(Object input, List<ScmComponent> components, bool isCancelled, System.Exception error)
        {            
            // On cancel the list stays empty, because it was cleared in the constructor, and Next
            // stays disabled.
            if (isCancelled)
            {
        	    ButtonPanel.EnableNextButton = false;
                return;
            }
            // On error the user is shown the fetch failure under the add-component title, and the
            // page stays unusable for moving on.
            if (error != null)
            {
                ButtonPanel.EnableNextButton = false;
                ExceptionHandler.Handle(this.Controller.Parent, SCMUILibraryResources.ADD_COMPONENT_TITLE, SCMUILibraryResources.FETCHING_COMPONENTS_ERROR, error);
                return;
            }

            /// Fill the list of all the Components that this user can use.
            try
            {
                // A component's owner name is looked up among process areas first; if a user entry
                // has the same id, it is used only when no process area matched.
                foreach (ScmComponent c in components)
                {
                    bool found = false;
                    itemssources.ListBox_ComponentWithOwnerItem workingCopy = new itemssources.ListBox_ComponentWithOwnerItem(c.ItemId, c.Name);
                    foreach(ComponentOwnerWorkingCopy pa in this.processAreaOwners)
                    {
                        if (c.Owner.ItemId.Equals(pa.OwnerId))
                        {
                            workingCopy.Owner = pa.OwnerName;
                            found = true;
                        }
                    }
                    // If neither list has a matching OwnerId, the item is added without an owner
                    // name.
                    if (!found)
                    {
                        foreach (ComponentOwnerWorkingCopy pa in this.userOwners)
                        {
                            if (c.Owner.ItemId.Equals(pa.OwnerId))
                                workingCopy.Owner = pa.OwnerName;
                        }
                    }
                    data.AllComponentsForBaseline.Add(workingCopy);                     
                }
            }
            catch (System.Exception e)
            {
                // A failure while filling the list is only traced; any items added before it stay
                // in the list.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "AddComponent_Page2_1::WorkerCompleted error "+ e);
                return;
            }
        }

        /// <summary>
        /// Called when a user selects a component in the list; stores the selection
        /// and enables the Next button when a component is selected
        /// </summary>
        private void OnSelectComponent(object sender, SelectionChangedEventArgs e)
        {
            // The as-cast yields null for anything other than a ListBox_ComponentWithOwnerItem, so
            // Next is enabled only for a real component entry.
            data.SelectedComponentForBaseline = ListBox_Components.SelectedItem as itemssources.ListBox_ComponentWithOwnerItem;
            
            if (data.SelectedComponentForBaseline != null)
                ButtonPanel.EnableNextButton = true;
            else
                ButtonPanel.EnableNextButton = false;
        }
    }
}
