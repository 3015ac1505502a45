/*
 * Drives an add-or-replace-component wizard built on the shared selection wizard. CreateNextPage
 * picks the next page from the current page's type and the source and replace flags in the shared
 * wizard data, and attaches a validator on replace flows. Before the operation runs,
 * RunBeforeOperation loads either the chosen snapshot's baselined components or the replacement
 * component from the chosen workspace or stream into that data, and checks permissions when
 * adding. The two nested validators run the same lookups synchronously when a page advances, so a
 * replace stops early if the target component is missing from the chosen source.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.scm.common;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.ui.wizards.selectionwizard;

using com.ibm.team.scm.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.client;
using com.ibm.team.foundation.ui.client;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.ui.wizards.addcomponent
{
    public class AddComponentWizardController : SelectionWizardController
    {	
		/// <summary>
		/// Same object the base class holds, typed as the subclass so the add/replace properties
		/// are reachable without casting at each use.
		/// </summary>
		private AddComponentWizardData data;

		public AddComponentWizardController(DependencyObject parent, 
            ITeamRepository repository, 
            Workspace workspace, 
            List<string> existingComponentIds, 
            ComponentWorkingCopy selectedComponentToReplace, 
            bool replaceComponent,
            string eventsKey)
			: base(parent, existingComponentIds, new AddComponentWizardData(repository, workspace, eventsKey, selectedComponentToReplace, replaceComponent))
		{
			// The base is handed an AddComponentWizardData, so this "as" cast yields that object
			// rather than null.
			data = base.data as AddComponentWizardData;
		}

		// This is the main way in the wizard for "from where" to produce
		// the Back/Next flow through the wizard pages.
        public override Page CreateNextPage(Page currentPage)
        {
            // has Selection source been picked?  Where are we in the wizard page flow?
            if (currentPage is SelectionWizard_Page1)  // first page was showing
            {
                // what second page to show the backstack for?
                if (data.SelectBaselineAsSource)  // user picked a Snapshot
                {
                    // Replacing from a snapshot skips Page2_1 and goes straight to Page2_1_1, the
                    // page the add flow only reaches after Page2_1.
                    if (data.ReplaceComponent)
                    {
                        return new SelectionWizard_Page2_1_1(this);
                    }
                    else
                    {
                        return new SelectionWizard_Page2_1(this);
                    }
                }
                else  // user picked a workspace
                {
                    //Validation Point 2
                    if(data.ReplaceComponent){
                        // On replace, the workspace page gets a validator, so it cannot advance
                        // unless the component being replaced exists in the chosen workspace or
                        // stream.
                        return new SelectionWizard_Page2_2(this, new ComponentInWorkspaceValidator(this));
                    }
                    else
                    {
                        return new SelectionWizard_Page2_2(this);
                    }                    
                }
            }
            else if (currentPage is SelectionWizard_Page2_1) // Snapshot source selected, move to manage components
            {
                return new SelectionWizard_Page2_1_1(this);
            }
            else if (currentPage is SelectionWizard_Page2_2)
            {
                // From the workspace page, picking one of its snapshots leads to Page2_2_2,
                // validated against that snapshot when replacing.
                if (data.SelectBaselineSetAsSource)
                {
                    //Validation Point 2
                    if (data.ReplaceComponent)
                    {
                        return new SelectionWizard_Page2_2_2(this, new ComponentInSnapshotValidator(this));
                    }
                    else
                    {
                        return new SelectionWizard_Page2_2_2(this);
                    }
                }
                else
                {
                    // Replacing directly from a workspace or stream has no further page and falls
                    // through to null; adding continues to Page2_2_1.
                    if (!data.ReplaceComponent)
                    {
                        return new SelectionWizard_Page2_2_1(this);
                    }
                }
            }
            // Reached for any other current page and for a replace from a workspace without a
            // snapshot.
            return null;
        }

        /// <summary>
        /// The data parameter shadows the field, so inside this method data is the
        /// SelectionWizardData passed in.
        /// </summary>
        public override bool RunBeforeOperation(SelectionWizardData data, IProgressMonitor monitor)
        {
            // Work is measured out of 140: 10 up front, 40 for a snapshot fetch or 20 for a
            // workspace fetch, 40 for the permission check on adds, and 10 in finally.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUILibrary_VSResources.ADD_COMPONENTS_MESSAGE, 140);

            try
            {
                monitor.Worked(10);
                // Are we adding/replacing baselines from a snapshot or workspace?

                if (data.SelectBaselineSetAsSource)// user picked a Snapshot
                {
                    if (!data.ReplaceComponent)
                    {
                        // Cleared first so entries from an earlier call are not kept alongside the
                        // freshly fetched ones.
                        data.BaselinedComponentsFromSelectedSnapshot.Clear();
                        data.BaselinedComponentsFromSelectedSnapshot.AddRange(GetBaselinedComponentsFromSnapshot(new SubProgressMonitor(monitor, 40)));
                    }
                    else
                    {
                        List<BaselinedComponent> components = GetBaselinedComponentsFromSnapshot(new SubProgressMonitor(monitor, 40));
                        // For a replace, only the first baseline whose component id matches
                        // ComponentToReplace is kept; if none matches, nothing is added.
                        foreach (BaselinedComponent baseline in components)
                        {
                            if (baseline.ComponentId.Equals(data.ComponentToReplace.ItemId))
                            {
                                data.BaselinedComponentsFromSelectedSnapshot.Add(baseline);
                                break;
                            }
                        }
                    }
                }
                else if (!data.SelectBaselineAsSource && data.ReplaceComponent)
                {
                    // Only the returned component is used here; the stream flag is ignored.
                    bool isStream;
                    ComponentWorkingCopy newcomponentState = GetComponentFromSelectedStreamOrWorkspace(out isStream, new SubProgressMonitor(monitor, 20));

                    // Null comes back when the workspace could not be fetched or it holds no such
                    // component, and then nothing is added.
                    if (newcomponentState != null)
                    {
                        data.SelectedComponents.Add(newcomponentState);
                    }
                }
                // The permission check runs only for adds; a replace returns true without it.
                if (!data.ReplaceComponent)
                    return CheckPermissionForReplaceComponents(new SubProgressMonitor(monitor, 40));
                else
                    return true;
            }
            finally
            {
                // Runs even if a fetch throws, so the monitor is always finished.
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Fetches the selected snapshot's baselined components and reports whether any of them is
        /// ComponentToReplace; ComponentInSnapshotValidator calls this during page validation.
        /// </summary>
        public bool GetComponentFromSelectedSnapshot(IProgressMonitor monitor)
        {
            List<BaselinedComponent> components = GetBaselinedComponentsFromSnapshot(new SubProgressMonitor(monitor, 40));
            foreach (BaselinedComponent baseline in components)
            {
                if (baseline.ComponentId.Equals(data.ComponentToReplace.ItemId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the selected workspace through ScmClient, reports through isStream whether it
        /// is a stream, then asks FilesystemClient for ComponentToReplace inside it. If the
        /// workspace cannot be resolved, isStream is false and null is returned.
        /// </summary>
        public ComponentWorkingCopy GetComponentFromSelectedStreamOrWorkspace(out bool isStream, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(ScmUILibrary_VSResources.FETCHING_COMPONENT_MESSAGE, data.ComponentToReplace.Name), 100);
            monitor.Worked(10);
            try
            {
                monitor.Worked(10);

                // The repository comes from the picker's search criteria, not from the repository
                // given to the wizard data.
                ITeamRepository repo = data.WorkspaceStreamPickerData.SearchCriteria.Repository;
                WorkspaceDTO workspaceDTO = ScmClient.DefaultInstance.GetWorkspace(repo, data.SelectedWorkspace.ItemId, new SubProgressMonitor(monitor, 20));
                Workspace workspace = null;
                if(workspaceDTO != null)
                    workspace = workspaceDTO.Workspace;
                if (workspace == null)
                {
                    isStream = false;
                    return null;
                }
                // Set before the component lookup, so callers can still word their error as stream
                // or workspace when that lookup returns null.
                isStream = workspace.Stream;

                return FilesystemClient.DefaultInstance.GetComponentForWorkspace(repo, workspace, data.ComponentToReplace.ItemId, false, new SubProgressMonitor(monitor, 60));
            } 
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /*
         * Validation Point 2
         * Good to go to page
         */
        public class ComponentInWorkspaceValidator : SelectionWizardGoNextValidator
        {
            private AddComponentWizardController controller;

            public ComponentInWorkspaceValidator(AddComponentWizardController controller)
            {
                this.controller = controller;
            }

            public override bool Validate(out string errorMessage)
            {
                // Captured by the lambda below; C# cannot prove the lambda runs, so the local must
                // be assigned before use.
                bool isStream = false;
                errorMessage = null;

                // An out parameter cannot be used inside a lambda, so results are passed back
                // through captured locals and copied into errorMessage afterwards.
                OperationRunner<object, object> runner = new OperationRunner<object, object>(ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(PageToValidate, ScmUILibrary_VSResources.COMPONENT_IN_WORKSPACE_OR_SNAPSHOT_MESSAGE));
                // Blocking makes Run finish the lookup before newcomponentState is read below.
                runner.IsBlocking = true;
                ComponentWorkingCopy newcomponentState = null;
                runner.Run((input, monitor) =>
                {
                    newcomponentState = this.controller.GetComponentFromSelectedStreamOrWorkspace(out isStream, new SubProgressMonitor(monitor, 20));
                    return null;
                }, null, null);

                // Null covers both an unresolved workspace and a missing component; the message
                // names stream or workspace according to isStream.
                if (newcomponentState == null)
                {
                    string type = ScmUILibrary_VSResources.WORKSPACE;
                    if (isStream)
                        type = ScmUILibrary_VSResources.STREAM;
                    errorMessage = string.Format(ScmUILibrary_VSResources.NO_COMPONET_FOR_REPLACE_IN_STREAM_WORKSPACE, type);
                    return false;
                }
                
                return true;
            }
        }

        /*
         * Validation Point 2
         * Good to go to page
         */
        public class ComponentInSnapshotValidator : SelectionWizardGoNextValidator
        {
            private AddComponentWizardController controller;

            public ComponentInSnapshotValidator(AddComponentWizardController controller)
            {
                this.controller = controller;
            }

            public override bool Validate(out string errorMessage)
            {
                errorMessage = null;

                // Same blocking-runner pattern as the workspace validator: the lambda sets a
                // captured local, which is read once Run returns.
                OperationRunner<object, object> runner = new OperationRunner<object, object>(ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(PageToValidate, ScmUILibrary_VSResources.COMPONENT_IN_WORKSPACE_OR_SNAPSHOT_MESSAGE));
                runner.IsBlocking = true;
                bool isThere = false;

                runner.Run((input, monitor) =>
                {
                    isThere = this.controller.GetComponentFromSelectedSnapshot(new SubProgressMonitor(monitor, 20));
                    return null;
                }, null, null);

                // errorMessage stays null when the component is found.
                if (!isThere)
                    errorMessage = ScmUILibrary_VSResources.NO_COMPONET_FOR_REPLACE_IN_SNAPSHOT;
                
                return isThere;
            }
        }

	}
	
}
