/*
 * Base controller for the component selection wizard. It holds the shared SelectionWizardData, the
 * ids of components already in the target, and a flag that controls whether a cancel is honored
 * when the operation completes. It supplies the default page flow and RunBeforeOperation, which
 * fills the data with snapshot components or the replacement component and, when adding, asks the
 * user to confirm overwriting components that already exist. When that step returns true,
 * RunBeforeOperationCompleted returns OK with the wizard data. Helper queries resolve a snapshot's
 * baselines to named components and look up a component in the selected workspace or stream. Two
 * nested validators run these queries blocking so that Next is refused when the component to
 * replace is absent.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.client;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.resources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using com.ibm.team.scm.ui.wizards.addcomponent;

namespace com.ibm.team.scm.ui.wizards.selectionwizard
{
    /// <summary>
    /// Controller class for Selection Wizard
    /// </summary>
    abstract public class SelectionWizardController : WizardControllerWithOperationRunner
    {
        /// <summary>
        /// SelectionWizardData type
        /// </summary>
        public SelectionWizardData data { get; private set; }

        /// <summary>
        /// isCancellable used to check for cancel of operation of Wizard
        /// </summary>
        protected bool isCancellable = true;

        /// <summary>
        /// Existing component list
        /// </summary>
        protected List<string> existingComponents = new List<string>(); // Contains ComponentID's

        /// <summary>
        /// The ids are copied into this controller's own list, so later refills do not touch the
        /// caller's list.
        /// </summary>
        public SelectionWizardController(DependencyObject parent, List<string> existingComponentIds, SelectionWizardData data) : base(parent, SCMUILibraryResources.ADD_COMPONENT_TITLE)
        {
            // Contains component Ids
            existingComponents.AddRange(existingComponentIds);
            this.data = data;
            // WizardData is pointed at the same object, so the base wizard and the pages share one
            // data instance.
            WizardData = this.data;
        }

        public override Page CreateFirstPage()
        {
            // Every run starts on page 1, whichever subclass is used.
            return new AddComponent_Page1(this);
        }

        public override Page CreateNextPage(Page currentPage)
        {
            if (currentPage is AddComponent_Page1)
            {
                if (data.SelectBaselineAsSource)
                {
                    return new AddComponent_Page2_1(this);
                }
                else if (data.SelectContributedAsSource)
                {
                    // A contributed source needs no second page, so the wizard ends after page 1.
                    return null;
                }
                else
                {
                    return new AddComponent_Page2_2(this);
                }
            }
            else if (currentPage is AddComponent_Page2_1)
            {
                return new AddComponent_Page2_1_1(this);
            }
            else if (currentPage is AddComponent_Page2_2)
            {
                if (data.SelectBaselineSetAsSource)
                {
                    return new AddComponent_Page2_2_2(this);
                }
                else
                {
                    return new AddComponent_Page2_2_1(this);
                }
            }

            return null;
        }

        public virtual bool RunBeforeOperation(SelectionWizardData wizardData, IProgressMonitor monitor)
        {
            // Progress budget of 140 units: 10 at the start, up to 40 for the snapshot lookup (or
            // 20 for the workspace lookup), 40 for the permission check and 10 at the end.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ADD_COMPONENTS_MESSAGE, 140);
            try
            {
                monitor.Worked(10);
                if (wizardData.SelectBaselineSetAsSource)
                {
                    if (!wizardData.ReplaceComponent)
                    {
                        // When adding, the list is refilled with every baselined component of the
                        // snapshot.
                        wizardData.BaselinedComponentsFromSelectedSnapshot.Clear();
                        wizardData.BaselinedComponentsFromSelectedSnapshot.AddRange(GetBaselinedComponentsFromSnapshot(new SubProgressMonitor(monitor, 40)));
                    }
                    else
                    {
                        // When replacing, only the snapshot entry whose component id equals the
                        // replaced component's item id is added. If none matches, nothing is
                        // added.
                        List<BaselinedComponent> componentsInSnapshot = GetBaselinedComponentsFromSnapshot(new SubProgressMonitor(monitor, 40));
                        foreach (BaselinedComponent component in componentsInSnapshot)
                        {
                            if (component.ComponentId.Equals(wizardData.ComponentToReplace.ItemId))
                            {
                                wizardData.BaselinedComponentsFromSelectedSnapshot.Add(component);
                                break;
                            }
                        }
                    }
                }
                else if (!wizardData.SelectBaselineAsSource && data.ReplaceComponent)
                {
                    bool isStream;
                    // When replacing from a workspace or stream, the replaced component's state in
                    // the selected source becomes the selected component. A null result means the
                    // source lacks it, and nothing is added.
                    ComponentWorkingCopy newComponentState = GetComponentFromSelectedStreamOrWorkspace(out isStream, new SubProgressMonitor(monitor, 20));
                    if (newComponentState != null)
                    {
                        wizardData.SelectedComponents.Add(newComponentState);
                    }
                }

                // Overwrite confirmation is asked only when adding. Replacing is already an
                // explicit overwrite, so it returns true directly.
                if(!wizardData.ReplaceComponent)
                {
                return CheckPermissionForReplaceComponents(new SubProgressMonitor(monitor, 40));
                }
                else
                {
                   return true;
                }
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// An error is traced and shown to the user. A true result closes the wizard with OK and
        /// the shared WizardData.
        /// </summary>
        public virtual void RunBeforeOperationCompleted(SelectionWizardData input, bool result, bool isCanceled, Exception e)
        {
            if (e != null)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, e);
                ExceptionHandler.HandleException(DialogTitle, SCMUILibraryResources.SELECT_COMPONENTS_ERROR, e);
            }

            if (result)
            {
                OnReturn(this, new WizardReturnEventArgs(WizardResult.OK, WizardData));
            }
        }
        /// <summary>
        /// Default accepts every workspace; subclasses can override this check.
        /// </summary>
        internal virtual bool IsValidWorkspace()
        {
            return true;
        }

        /// <summary>
        /// Returns true when no selected component is already in existingComponents, or when the
        /// user confirms the overwrite; it returns false when the user cancels. Example: existing
        /// ids A and B with selected component B sets alreadyExist, so the dialog decides the
        /// result.
        /// </summary>
        protected bool CheckPermissionForReplaceComponents(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ADD_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                bool alreadyExist = false;
                if (existingComponents != null && existingComponents.Count > 0)
                {
                    // Only one source is checked, in this order: non-empty SelectedComponents,
                    // then SelectedBaseline, then the snapshot's components.
                    if (data.SelectedComponents != null && data.SelectedComponents.Count > 0)
                    {
                        foreach (ComponentWorkingCopy component in data.SelectedComponents)
                        {
                            foreach (string componentRef in existingComponents)
                            {
                                if (component.ItemId.Equals(componentRef))
                                {
                                    alreadyExist = true;
                                    break;
                                }
                            }
                        }
                    }
                    else if (data.SelectedBaseline != null)
                    {
                        foreach (string componentRef in existingComponents)
                        {
                            if (data.SelectedBaseline.Handle.ComponentItemId.Equals(componentRef))
                            {
                                alreadyExist = true;
                                break;
                            }
                        }
                    }
                    else if (data.SelectBaselineSetAsSource)
                    {
                        foreach (BaselinedComponent baselineComponent in data.BaselinedComponentsFromSelectedSnapshot)
                        {
                            foreach (string componentRef in existingComponents)
                            {
                                if (baselineComponent.ComponentId.Equals(componentRef))
                                {
                                    alreadyExist = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (alreadyExist)
                {
                    // Cancel is the starting value, so dialogResult stays Cancel unless the dialog
                    // itself returns OK.
                    MessageBoxResult dialogResult = MessageBoxResult.Cancel;
                    // The dialog must run on the thread that owns Parent. Invoke waits for the
                    // delegate, so dialogResult is set before it is read below.
                    Parent.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadStart(delegate
                    {
                        // A missing target workspace gets the stream wording as well as an actual
                        // stream.
                        if (data.Workspace == null || data.Workspace.Stream)
                        {
                            dialogResult = MessageDialog.OkCancel(Parent, SCMUILibraryResources.CONFIRM_REPLACE_COMPONENT_TITLE, SCMUILibraryResources.CONFIRM_REPLACE_COMPONENTS_STREAM_MESSAGE, MessageBoxResult.OK);
                        }
                        else
                        {
                            dialogResult = MessageDialog.OkCancel(Parent, SCMUILibraryResources.CONFIRM_REPLACE_COMPONENT_TITLE, SCMUILibraryResources.CONFIRM_REPLACE_COMPONENTS_WORKSPACE_MESSAGE, MessageBoxResult.OK);
                        }
                    }));

                    if (dialogResult == MessageBoxResult.OK)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        protected List<BaselinedComponent> GetBaselinedComponentsFromSnapshot(IProgressMonitor monitor)
        {
            // Two server round trips: first the snapshot's baselines are fetched by id, then their
            // components by id. The two are then joined on component id, giving each baseline its
            // component name.
            List<BaselinedComponent> baselinedComponents = new List<BaselinedComponent>();           
            List<BaselineWorkingCopy> baselinesInBaselineSet = data.SelectedBaselineSet.Handle.Baselines;
            List<string> baselineItemIds = new List<string>();
            foreach (BaselineWorkingCopy parentBaselineWC in baselinesInBaselineSet)
            {
                baselineItemIds.Add(parentBaselineWC.ItemId);
            }

            IFilesystemRestClient client = FilesystemClient.DefaultInstance;
            GetBaselinesDTO baselineInBaselineSetDTO = client.GetBaselines(data.WorkspaceStreamPickerData.SearchCriteria.Repository, baselineItemIds, new SubProgressMonitor(monitor, 40));
            BaselineDTO[] baselinesInSnapshot = baselineInBaselineSetDTO.BaselinesInRepository;
            {
                List<string> componentIds = new List<string>();
                // If the repository returns no baselines, an empty list is returned and the
                // component query is skipped.
                if (baselinesInSnapshot != null && baselinesInSnapshot.Length > 0)
                {
                    foreach (BaselineDTO baseline in baselinesInSnapshot)
                    {
                        string componentId = baseline.ComponentItemId;
                        componentIds.Add(componentId);
                    }

                    ScmComponent2List componentDto = com.ibm.team.scm.client.ScmClient.DefaultInstance.GetComponentsByIds(data.WorkspaceStreamPickerData.SearchCriteria.Repository, componentIds.ToArray(), new SubProgressMonitor(monitor, 40));
                    // A baseline whose component is missing from the component query is dropped.
                    // For example, baselines of C1 and C2 with only C1 returned give a one-entry
                    // list.
                    foreach (BaselineDTO baseline in baselinesInSnapshot)
                    {
                        foreach (ScmComponent2 scmComponent in componentDto.Components)
                        {
                            if (scmComponent.ItemId.Equals(baseline.ComponentItemId))
                            {
                                BaselinedComponent component = new BaselinedComponent(baseline, scmComponent.ItemId, scmComponent.Name);
                                baselinedComponents.Add(component);
                                break;
                            }
                        }
                    }
                }
            }
            return baselinedComponents;
        }

        /// <summary>
        /// True when any baseline in the selected snapshot belongs to the component being replaced.
        /// The search stops at the first match.
        /// </summary>
        public bool GetComponentFromSelectedSnapshot(IProgressMonitor monitor)
        {
            List<BaselinedComponent> baselinedComponents = GetBaselinedComponentsFromSnapshot(new SubProgressMonitor(monitor, 40));

            foreach (BaselinedComponent baselinedComponent in baselinedComponents)
            {
                if (baselinedComponent.ComponentId.Equals(data.ComponentToReplace.ItemId))
                {
                    return true;
                }
            }
            return false;
        }

        public ComponentWorkingCopy GetComponentFromSelectedStreamOrWorkspace(out bool isStream, IProgressMonitor monitor)
        {
            // The monitor's progress text names the component being replaced.
            monitor = ProgressMonitorUtil.BeginWork(monitor, string.Format(SCMUILibraryResources.FETCHING_COMPONENT_MESSAGE, data.ComponentToReplace.Name), 100);
            monitor.Worked(10);
            try
            {
                monitor.Worked(10);
                // The repository comes from the workspace picker's search criteria rather than
                // from the target workspace.
                ITeamRepository repo = data.WorkspaceStreamPickerData.SearchCriteria.Repository;
                var workspaceDTO = com.ibm.team.scm.client.ScmClient.DefaultInstance.GetWorkspace(repo, data.SelectedWorkspace.ItemId, new SubProgressMonitor(monitor, 20));
                com.ibm.team.scm.Workspace workspace = null;
                if(workspaceDTO != null)
                {
                    workspace = workspaceDTO.Workspace;
                }
                // isStream is set before the component lookup, so a caller can word its message
                // for a stream or a workspace.
                isStream = workspace.Stream;
                // Returns the replaced component as it exists in the selected workspace or stream;
                // a null result is read by callers as "not present".
                return FilesystemClient.DefaultInstance.GetComponentForWorkspace(repo, workspace, data.ComponentToReplace.ItemId, false, new SubProgressMonitor(monitor, 60));
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Refuses Next when the selected workspace or stream lacks the component being replaced.
        /// The error message names the source kind.
        /// </summary>
        public class ComponentInWorkspaceValidator : SelectionWizardGoNextValidator
        {
            SelectionWizardController controller;

            public ComponentInWorkspaceValidator(SelectionWizardController controller)
            {
                this.controller = controller;
            }

            public override bool Validate(out string errorMessage)
            {
                bool isStream = false;
                errorMessage = null;
                OperationRunner<object, object> runner = new OperationRunner<object, object>(ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(PageToValidate, SCMUILibraryResources.COMPONENT_IN_WORKSPACE_OR_SNAPSHOT_MESSAGE));
                // The result variables are read right after Run, so the lookup must finish before
                // Run returns.
                runner.IsBlocking = true;
                ComponentWorkingCopy newcomponentState = null;

                runner.Run(delegate(object input, IProgressMonitor monitor)
                {
                    newcomponentState = controller.GetComponentFromSelectedStreamOrWorkspace(out isStream, new SubProgressMonitor(monitor, 20));
                    return null;
                }, null, null
                );
                // A null lookup result produces the error message, worded for a stream or a
                // workspace according to isStream.
                if (newcomponentState == null)
                {
                    string workspaceOrStream = SCMUILibraryResources.WORKSPACE;
                    if (isStream)
                    {
                        workspaceOrStream = SCMUILibraryResources.STREAM;
                    }
                    errorMessage = string.Format(SCMUILibraryResources.NO_COMPONENT_FOR_REPLACE_IN_STREAM_WORKSPACE, workspaceOrStream);
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Refuses Next when the selected snapshot has no baseline of the component being replaced.
        /// </summary>
        public class ComponentInSnapshotValidator : SelectionWizardGoNextValidator
        {
            SelectionWizardController controller;

            public ComponentInSnapshotValidator(SelectionWizardController controller)
            {
                this.controller = controller;
            }

            public override bool Validate(out string errorMessage)
            {
                errorMessage = null;
                OperationRunner<object, object> runner = new OperationRunner<object, object>(ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(PageToValidate, SCMUILibraryResources.COMPONENT_IN_WORKSPACE_OR_SNAPSHOT_MESSAGE));
                runner.IsBlocking = true;
                bool isThere = false;
                runner.Run(delegate(object input, IProgressMonitor monitor)
                {
                    isThere = controller.GetComponentFromSelectedSnapshot(new SubProgressMonitor(monitor, 20));
                    return null;
                }, null, null
             );
                // When the snapshot has no such baseline, a fixed error message is set and false
                // is returned.
                if (!isThere)
                {
                    errorMessage = SCMUILibraryResources.NO_COMPONENT_FOR_REPLACE_IN_SNAPSHOT;
                }
                return isThere;
            }
        }
    }
}
