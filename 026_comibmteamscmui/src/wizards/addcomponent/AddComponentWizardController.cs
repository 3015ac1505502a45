/*
 * Drives the add-component wizard, choosing the page after each step from three things: whether
 * the source is a baseline, a snapshot (baseline set) or a workspace/stream, and whether a
 * component is being replaced. It then performs the addition. RunOperation first loads the ids of
 * components already in the target workspace when none were supplied outside editor context. It
 * then dispatches to one of three add methods. In editor context those methods only raise mediator
 * events for the editor; otherwise they call the filesystem client and return the workspace with
 * its new components, which RunCompleted turns into a workspace-refreshed event.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards.selectionwizard;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.scm.ui.wizards.addcomponent
{
    public class AddComponentWizardController : SelectionWizardController
    {
        /// <summary>
        /// Hides the base `data` property, so every `data` in this class means this typed field; it
        /// is the same object the base holds.
        /// </summary>
        private AddComponentWizardData data;

        public AddComponentWizardController(DependencyObject parent, ITeamRepository repository, Workspace workspace, List<string> existingComponentIds, ComponentWorkingCopy selectedComponentToReplace, bool replaceComponent, string eventsKey, bool editorContext)
            : base(parent, existingComponentIds, new AddComponentWizardData(repository, workspace, eventsKey, selectedComponentToReplace, replaceComponent, editorContext))
        {
            // The `as` cast cannot yield null here, because the base stores exactly the
            // AddComponentWizardData built in the initializer.
            this.data = base.data as AddComponentWizardData;
        }

        /// <summary>
        /// Shorthand for a plain add: no known component ids, empty events key, nothing to replace,
        /// not editor context. RunOperation will therefore fetch the existing ids from the server.
        /// </summary>
        public AddComponentWizardController(DependencyObject parent, ITeamRepository repository, Workspace workspace)
            : base(parent, new List<string>(), new AddComponentWizardData(repository, workspace, string.Empty, null, false, false))
        {
            this.data = base.data as AddComponentWizardData;
        }

        /// <summary>
        /// Overrides the base flow so that replacement mode can skip a page or attach validators
        /// that block Next.
        /// </summary>
        public override Page CreateNextPage(Page currentPage)
        {
            if (currentPage is AddComponent_Page1)
            {
                if (data.SelectBaselineAsSource)
                {
                    if (!data.ReplaceComponent)
                    {
                        return new AddComponent_Page2_1(this);
                    }
                    else
                    {
                        // When replacing from a baseline, page 2_1 is skipped and the wizard goes
                        // straight to 2_1_1.
                        return new AddComponent_Page2_1_1(this);
                    }
                }
                else
                {
                    if (data.ReplaceComponent)
                    {
                        // When replacing, Next from this page is only allowed if the selected
                        // workspace or stream contains the component being replaced.
                        return new AddComponent_Page2_2(this, new ComponentInWorkspaceValidator(this));
                    }
                    else
                    {
                        return new AddComponent_Page2_2(this);
                    }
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
                    if (!data.ReplaceComponent)
                    {
                        return new AddComponent_Page2_2_2(this);
                    }
                    else
                    {
                        // When replacing, Next is only allowed if the selected snapshot has a
                        // baseline of the component being replaced.
                        return new AddComponent_Page2_2_2(this, new ComponentInSnapshotValidator(this));
                    }
                }
                else
                {
                    // When replacing from a workspace or stream, no page follows, so control falls
                    // through to null and page 2_2 is the last one.
                    if (!data.ReplaceComponent)
                    {
                        return new AddComponent_Page2_2_1(this);
                    }
                }
            }

            // Null tells the wizard there is no next page.
            return null;
        }

        protected override object RunOperation(object arg, IProgressMonitor monitor)
        {
            // Progress budget of 100 units: 10 up front, 10 for the optional id fetch, 80 for the
            // add and 10 in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ADD_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                // The add calls and the replace check compare against existingComponents. An empty
                // list, whether passed in or from the short constructor, is refilled from the
                // server, except in editor context.
                if (!data.EditorContext && existingComponents.Count == 0)
                {
                    existingComponents = GetComponentsForSelectedWorkspace(new SubProgressMonitor(monitor, 10));
                }
                // The baseline flag is tested first, so it wins if both source flags are set.
                if (data.SelectBaselineAsSource)
                {
                    return AddBaselinedComponentToWorkspace(new SubProgressMonitor(monitor, 80));
                }
                else if (data.SelectBaselineSetAsSource)
                {
                    return AddSnapshotToWorkspace(new SubProgressMonitor(monitor, 80));
                }
                else
                {
                    return AddWorkspaceComponentsToThisWorkspace(new SubProgressMonitor(monitor, 80));
                }

            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        protected override void RunCompleted(object arg, object result, bool isCancelled, Exception error)
        {
            // Cancellation is ignored only while isCancellable is still true. The non-editor add
            // methods clear it just before their server call, so a cancel after that point still
            // goes on to the error or refresh handling.
            if (isCancelled && isCancellable)
            {
                return;
            }
            if (error != null)
            {
                ExceptionHandler.Handle(Parent, DialogTitle, SCMUILibraryResources.ADD_COMPONENT_ERROR, error);
            }
            else
            {
                WorkspaceWithComponents data1 = result as WorkspaceWithComponents;
                // The add methods return null in editor context and when the client returned no
                // components; in those cases no refresh is raised.
                if (!data.EditorContext && data1 != null && data1.Workspace != null)
                {
                    // The event carries the registry's own instance of the workspace, looked up by
                    // item id, rather than the object returned by the add.
                    var workspace = com.ibm.team.filesystem.client.registry.WorkspaceRegistry.DefaultInstance.GetWorkspace(data.Repository, data1.Workspace.ItemId);
                    ScmEventMediator.DefaultInstance.OnWorkspaceRefreshed(this, workspace);
                }
            }
        }
        // Add baseline component to workspace
        private WorkspaceWithComponents AddBaselinedComponentToWorkspace(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ADD_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                BaselineDTO baseline = data.SelectedBaseline.Handle;
                string componentName = null;
                string componentId = null;
                // The component id and name come from the replacement target first. A component
                // explicitly chosen for the baseline overrides both.
                if (data.ReplaceComponent)
                {
                    componentId = data.ComponentToReplace.ItemId;
                    componentName = data.ComponentToReplace.Name;
                }
                if (data.SelectedComponentForBaseline != null)
                {
                    componentId = data.SelectedComponentForBaseline.ComponentId;
                    componentName = data.SelectedComponentForBaseline.Name;
                }

                if (data.EditorContext)
                {
                    // The editor event needs a baseline and a component id source, meaning either
                    // a chosen component or a replacement target.
                    if (baseline != null && (data.SelectedComponentForBaseline != null || data.ReplaceComponent))
                    {
                        ScmEventMediator.DefaultInstance.OnBaselinedComponentAddedInEditor(this, data.SelectedBaseline.Handle.RepositoryURL, data.Workspace, data.SelectedBaseline.Handle, componentId, componentName, data.ReplaceComponent, data.eventsKey);
                    }
                    else if (data.SelectedComponentForBaseline == null)
                    {
                        // Reached only when no component was chosen and nothing is replaced. A
                        // null baseline with a chosen component raises neither the event nor this
                        // warning.
                        RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Selected Component For Baseline is null");
                    }
                }
                else
                {
                    // From here on a cancel no longer short-circuits RunCompleted, because the
                    // server call may already have changed the workspace.
                    isCancellable = false;
                    List<ComponentWorkingCopy> components= FilesystemClient.DefaultInstance.AddBaselinedComponentWorkspace(data.Repository, data.Workspace.ItemId, existingComponents, data.SelectedBaseline.Handle, componentId, new SubProgressMonitor(monitor, 90));
                    if(components != null && components.Count > 0)
                    {
                        // The workspace for the result is taken from the first returned
                        // component's Parent.
                        com.ibm.team.scm.Workspace workspaceWC = components[0].Parent;
                        return new WorkspaceWithComponents(data.Repository, workspaceWC, components);
                    }
                }
                // Null in editor context or when the client returned no components.
                return null;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }
        // Add workspace component to current workspace
        private WorkspaceWithComponents AddWorkspaceComponentsToThisWorkspace(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ADD_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                // In the editor only an event is raised, carrying the source workspace and chosen
                // components; no server change happens here.
                if (data.EditorContext)
                {
                    ScmEventMediator.DefaultInstance.OnWorkspaceComponentsAddedInEditor(this, data.Repository, data.Workspace, data.SelectedWorkspace, data.SelectedComponents, data.ReplaceComponent, data.eventsKey);
                }
                else
                {
                    // Cleared for the same reason as in the baseline path: after this point
                    // cancellation is no longer ignored in RunCompleted.
                    isCancellable = false;
                    List<ComponentWorkingCopy> components = FilesystemClient.DefaultInstance.AddComponentsToWorkspace(data.Repository, data.Workspace.ItemId, existingComponents, data.SelectedWorkspace.ItemId, data.SelectedComponents, new SubProgressMonitor(monitor, 90));
                    if(components != null && components.Count > 0)
                    {
                        com.ibm.team.scm.Workspace workspaceWC = components[0].Parent;
                        return new WorkspaceWithComponents(data.Repository, workspaceWC, components);
                    }
                }
                return null;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }
        // Add snapshot to current workspace
        private WorkspaceWithComponents AddSnapshotToWorkspace(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ADD_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);

                if (data.EditorContext)
                {
                    // Passes the snapshot's baselined components that RunBeforeOperation placed in
                    // the data: all of them when adding, only the replaced one when replacing.
                    ScmEventMediator.DefaultInstance.OnSnapshotAddedInEditor(this, data.Repository, data.Workspace, data.BaselinedComponentsFromSelectedSnapshot, data.ReplaceComponent, data.eventsKey);
                }
                else
                {
                    isCancellable = false;
                    // Same list as the editor path, together with existingComponents, is handed to
                    // the client for the non-editor add.
                    List<ComponentWorkingCopy> components = FilesystemClient.DefaultInstance.AddSnapshotToWorkspace(data.Repository, data.Workspace.ItemId, existingComponents, data.BaselinedComponentsFromSelectedSnapshot, new SubProgressMonitor(monitor, 90));
                    if (components != null && components.Count > 0)
                    {
                        com.ibm.team.scm.Workspace workspaceWC = components[0].Parent;
                        return new WorkspaceWithComponents(data.Repository, workspaceWC, components);
                    }
                }
                return null;
            }
            finally
            {
                monitor.Worked(10);
                monitor.Done();
            }
        }

        /// <summary>
        /// Queries the component ids of data.Workspace, the workspace components are added to,
        /// using 70 of the 100 units.
        /// </summary>
        private List<string> GetComponentsForSelectedWorkspace(IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.FETCHING_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                return com.ibm.team.scm.client.ScmClient.DefaultInstance.GetComponentIdsByWorkspace(data.Repository, data.Workspace.ItemId, new SubProgressMonitor(monitor, 70));
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
