/*
 * Builds the work item explorer's start text as inlines in one text block. With no connected
 * project areas, it shows a link to connect one. Otherwise it shows a message with a link to the
 * Team Artifacts view, followed by two predefined-query links for each unarchived project area.
 * Connect and disconnect events from the process event mediator run on the UI thread and add or
 * remove those links, switching between the two messages when needed. Each query link keeps a
 * QueryDescriptorHandle in its Tag. The handle identifies the link's project area and, on click,
 * is fetched and handed to the owning explorer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.process.common.events;
using com.ibm.team.process.ui;
using com.ibm.team.process.ui.wizards;
using com.ibm.team.workitem.client;
using com.ibm.team.workitem.client.internalimpl;
using com.ibm.team.workitem.common.query;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.projectareaselection;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Threading;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.workitem.ui.explorer.pages
{
    /// <summary>
    /// Interaction logic for WorkItemInitialPage.xaml
    /// </summary>

    public partial class WorkItemInitialPage : UserControl
    {
        /// <summary>
        /// Owning explorer; it displays a query once the query has been fetched.
        /// </summary>
        private readonly WorkItemExplorer control;
        /// <summary>
        /// Project areas read once in the constructor to build the first message. Later connect and
        /// disconnect events change the inlines directly and do not update this list.
        /// </summary>
        private readonly List<ProjectAreaWorkingCopy> connectedProjects = new List<ProjectAreaWorkingCopy>();

        public WorkItemInitialPage(WorkItemExplorer control)
        {
            this.control = control;

            InitializeComponent();

            // The handlers are attached before the current connections are read, so project areas
            // connected afterwards still arrive through the events.
            ProcessEventMediator.DefaultInstance.ProjectAreasConnected += processClient_ProjectAreasConnected;
            ProcessEventMediator.DefaultInstance.ProjectAreaDisconnected += processClient_ProjectAreaDisconnected;
            connectedProjects = ProjectAreaPicker.GetAllConnectedProjectAreas(true);
            SetWorkItemExplorerMessage();
        }

        public void SetWorkItemExplorerMessage()
        {
            // A null or empty list falls through to the not-connected prompt.
            if (connectedProjects != null && connectedProjects.Count > 0)
            {
                AddConnectedToProjectAreaMessage();
                AddQueryLinks(connectedProjects);
            }
            else
            {
                AddNotConnectedToProjectAreaMessage();
            }
        }

        private void AddNotConnectedToProjectAreaMessage()
        {
            // Clearing first lets this method replace whichever message is currently shown.
            workItemExplorerMessage.Inlines.Clear();
            Run message1 = new Run(WorkItemUIResources.SetupWorkItemViewPage_NOT_CONNECTED_TO_PROJECT_AREA);
            Run message2 = new Run(WorkItemUIResources.SetupWorkItemViewPage_CONNECT_TO_PROJECT_AREA);
            Hyperlink connectToProjectAreaLink = new Hyperlink(message2);
            message2.Name = "ProjectAreaLink";
            connectToProjectAreaLink.Click += ConnectToProjectAreaLink_Click;
            // The plain Run must stay the first inline. ProjectAreaActivated compares the first
            // inline's text with this resource to detect the not-connected state.
            workItemExplorerMessage.Inlines.Add(message1);
            workItemExplorerMessage.Inlines.Add(connectToProjectAreaLink);
        }

        private void AddConnectedToProjectAreaMessage()
        {
            workItemExplorerMessage.Inlines.Clear();
            // The full message must contain the team-artifacts text. Its position splits the
            // message into text, link and text. For example, "See Team Artifacts now" with "Team
            // Artifacts" gives index 4 and width 14, producing "See ", a link "Team Artifacts",
            // and " now".
            int firstPreAreaIndex = WorkItemUIResources.InitialWorkItemViewPage_EMPTY_WORKITEMVIEW_MESSAGE.IndexOf(WorkItemUIResources.AbstractWorkItemExplorer_TEAM_ARTIFACTS);
            int teamArtifactWidth = WorkItemUIResources.AbstractWorkItemExplorer_TEAM_ARTIFACTS.Length;
            Run message1 = new Run(WorkItemUIResources.InitialWorkItemViewPage_EMPTY_WORKITEMVIEW_MESSAGE.Substring(0, firstPreAreaIndex)); //$NON-NLS-1$
            Run teamArtifactsMessage = new Run(WorkItemUIResources.AbstractWorkItemExplorer_TEAM_ARTIFACTS);
            // The trailing newline makes the query links added after this message start on their
            // own line.
            Run message2 = new Run(WorkItemUIResources.InitialWorkItemViewPage_EMPTY_WORKITEMVIEW_MESSAGE.Substring(firstPreAreaIndex + teamArtifactWidth) + "\n");  //$NON-NLS-1$
            Hyperlink coordinationLink = new Hyperlink(teamArtifactsMessage);
            coordinationLink.Name = "TeamArtifactsLink";
            coordinationLink.Click += TeamArtifactsLink_Click;
            workItemExplorerMessage.Inlines.Add(message1);
            workItemExplorerMessage.Inlines.Add(coordinationLink);
            workItemExplorerMessage.Inlines.Add(message2);
        }

        private void AddQueryLinks(List<ProjectAreaWorkingCopy> projectAreaList)
        {
            if (projectAreaList == null)
            {
                throw new ArgumentNullException("projectAreaList");
            }
            foreach (ProjectAreaWorkingCopy projectArea in projectAreaList)
            {
                // Archived project areas get no query links.
                if (!projectArea.DTO.Archived)
                {
                    // Skipping areas that already have links prevents duplicates when the same
                    // area is reported connected again.
                    if (!ContainsQueryLinks(projectArea))
                    {
                        // The two links are added one after the other, so both links for an area
                        // are adjacent; RemoveQueryLinks depends on that order.
                        AddQueryLink("com.ibm.team.workitem.queries.predefined.myOpen", projectArea);
                        AddQueryLink("com.ibm.team.workitem.queries.predefined.recentlyCreated", projectArea);
                    }
                }
            }
        }

        private void AddQueryLink(string queryId, ProjectAreaWorkingCopy projectArea)
        {
            string queryName;
            // Only the two predefined ids have display names; any other id is labelled with the
            // unknown text.
            switch (queryId)
            {
                case "com.ibm.team.workitem.queries.predefined.myOpen":
                    queryName = WorkItemUIResources.InitialWorkItemViewPage_OPEN_ASSIGNED_TO_ME;
                    break;
                case "com.ibm.team.workitem.queries.predefined.recentlyCreated":
                    queryName = WorkItemUIResources.InitialWorkItemViewPage_RECENTLY_CREATED;
                    break;
                default:
                    queryName = WorkItemUIResources.InitialWorkItemViewPage_UNKNOWN;
                    break;
            }
            string message = string.Format(WorkItemUIResources.InitialWorkItemViewPage_QUERY_LINK_FORMAT, queryName, projectArea.DTO.Name);
            // Each link ends with a newline, so every query link sits on its own line.
            message = message + "\n";
            Run queryRun = new Run(message);
            Hyperlink queryLink = new Hyperlink(queryRun);
            queryLink.Name = "PredefinedQueryLink";
            queryLink.Click += queryLink_Click;
            // The handle in the Tag is the only thing that marks this hyperlink as a query link.
            // The lookup, removal and click code all read it.
            queryLink.Tag = new QueryDescriptorHandle(queryId, projectArea);
            workItemExplorerMessage.Inlines.Add(queryLink);
        }

        private bool ContainsQueryLinks(ProjectAreaWorkingCopy newProjectArea)
        {
            // A project area matches when ProjectAreaComparer reports it equal to the area stored
            // in a link's handle.
            foreach (Inline inline in workItemExplorerMessage.Inlines)
            {
                if (inline is Hyperlink)
                {
                    Hyperlink link = (Hyperlink)inline;
                    if (link.Tag is QueryDescriptorHandle)
                    {
                        QueryDescriptorHandle h = (QueryDescriptorHandle)link.Tag;
                        ProjectAreaWorkingCopy existingProjectArea = h.ProjectArea;
                        ProjectAreaComparer comparer = new ProjectAreaComparer();
                        if (comparer.Equals(existingProjectArea, newProjectArea))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void RemoveQueryLinks(ProjectAreaWorkingCopy projectArea)
        {
            // Finds the first query link for the area and removes it together with the inline
            // right after it, which is that area's second query link.
            foreach (Inline inline in workItemExplorerMessage.Inlines)
            {
                if (inline is Hyperlink)
                {
                    Hyperlink link = (Hyperlink)inline;
                    if (link.Tag is QueryDescriptorHandle)
                    {
                        Hyperlink deleteLink = link;
                        Hyperlink deleteLink1 = (Hyperlink)link.NextInline;
                        QueryDescriptorHandle h = (QueryDescriptorHandle)link.Tag;
                        ProjectAreaWorkingCopy existingProjectArea = h.ProjectArea;
                        ProjectAreaComparer comparer = new ProjectAreaComparer();
                        if (comparer.Equals(existingProjectArea, projectArea))
                        {
                            workItemExplorerMessage.Inlines.Remove(deleteLink);
                            workItemExplorerMessage.Inlines.Remove(deleteLink1);
                            // Leaving the loop at once also stops enumeration of the inline
                            // collection after it has been modified.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether any query link remains, whatever its project area.
        /// </summary>
        private bool ContainsQueryLinks()
        {
            foreach (Inline inline in workItemExplorerMessage.Inlines)
            {
                if (inline is Hyperlink)
                {
                    Hyperlink link = (Hyperlink)inline;
                    if (link.Tag is QueryDescriptorHandle)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void processClient_ProjectAreasConnected(object sender, ProjectAreaOperationEventArgs e)
        {
            ProjectAreaActivated(e.GetProjectAreas());
        }

        private void ProjectAreaActivated(List<ProjectAreaWorkingCopy> activatedProjectAreas)
        {
            // Mediator events can come from another thread. The UI changes therefore run inside a
            // delegate passed to Dispatcher.Invoke, which blocks until the UI thread has run it.
            ProjectAreaEventHandlingUIThread delegateMethod = delegate()
            {
                List<ProjectAreaWorkingCopy> projectAreas = activatedProjectAreas;
                if (projectAreas != null && projectAreas.Count > 0)
                {
                    // Both messages begin with a Run, so the cast holds. A null first inline or
                    // the not-connected prompt means the connected message must be built before
                    // links are added.
                    Run promptMessage = (Run)workItemExplorerMessage.Inlines.FirstInline;
                    if (promptMessage == null || promptMessage.Text == WorkItemUIResources.SetupWorkItemViewPage_NOT_CONNECTED_TO_PROJECT_AREA)
                    {
                        workItemExplorerMessage.Inlines.Clear();
                        AddConnectedToProjectAreaMessage();
                    }
                    // Links are added even when the message was already shown, and AddQueryLinks
                    // skips areas that already have links.
                    AddQueryLinks(projectAreas);
                }
            };
            this.Dispatcher.Invoke(DispatcherPriority.Normal, delegateMethod);
        }

        /// <summary>
        /// Parameterless delegate type used to pass the event work to Dispatcher.Invoke.
        /// </summary>
        public delegate void ProjectAreaEventHandlingUIThread();

        private void processClient_ProjectAreaDisconnected(object sender, ProjectAreaOperationEventArgs e)
        {
            ProjectAreaEventHandlingUIThread delegateMethod = delegate()
            {
                // The event arguments are captured by the delegate and read on the UI thread.
                ProjectAreaDeactivated(e.GetProjectAreas());
            };
            this.Dispatcher.Invoke(DispatcherPriority.Normal, delegateMethod);
        }

        private void ProjectAreaDeactivated(List<ProjectAreaWorkingCopy> deActivatedProjectAreas)
        {
            List<ProjectAreaWorkingCopy> projectAreas = deActivatedProjectAreas;
            if (projectAreas != null && projectAreas.Count > 0)
            {
                foreach (ProjectAreaWorkingCopy projectArea in projectAreas)
                {
                    RemoveQueryLinks(projectArea);
                }
            }
            /*
             * If no query links exist, display the no connected project area message.
             */
            if (!ContainsQueryLinks())
            {
                workItemExplorerMessage.Inlines.Clear();
                // Once the last area's links are gone, the page goes back to the connect prompt.
                AddNotConnectedToProjectAreaMessage();
            }
        }

        private void ConnectToProjectAreaLink_Click(object sender, RoutedEventArgs e)
        {
            // Starts the connect-to-project-areas wizard with this control as its owner. Marking
            // the event handled stops it from bubbling further.
            ProcessWizardLauncher.ConnectToProjectAreas(this);
            e.Handled = true;
        }

        private void TeamArtifactsLink_Click(object sender, RoutedEventArgs e)
        {
            // Looks up the team-artifacts service through the Visual Studio global service
            // provider. If the service is unavailable, the click does nothing.
            ITeamArtifactUIProvider teamArtifactUIProvider = Package.GetGlobalService(typeof(STeamArtifactUIProvider)) as ITeamArtifactUIProvider;
            if (teamArtifactUIProvider != null)
            {
                teamArtifactUIProvider.ShowTeamArtifactsToolWindow();
            }
            e.Handled = true;
        }

        private void queryLink_Click(object sender, RoutedEventArgs e)
        {
            // The clicked hyperlink is the one created in AddQueryLink, so its Tag holds the
            // query's handle.
            Hyperlink link = (Hyperlink)e.OriginalSource;
            ExecutePredefinedQuery((QueryDescriptorHandle)link.Tag);
            e.Handled = true;
        }

        private void ExecutePredefinedQuery(QueryDescriptorHandle arg)
        {
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY);
            // The runner calls FetchQuery with the handle and passes the outcome to RunQuery.
            // Progress is shown through the status-bar viewer.
            OperationRunner<QueryDescriptorHandle, QueryDTO> runner = new OperationRunner<QueryDescriptorHandle, QueryDTO>(viewer);
            runner.Run(FetchQuery, arg, RunQuery);
        }

        private QueryDTO FetchQuery(QueryDescriptorHandle arg, IProgressMonitor monitor)
        {
            // Starts a five-unit task on the monitor. The finally block marks it done even when
            // the lookup throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.QueryDescriptorWorkItemSource_FETCHING_QUERY, 5);
            try
            {
                IQueryClient client = QueryClient.DefaultInstance;
                // Looks up the query by the handle's id within the handle's project area.
                return client.GetQueryById(arg.ItemId, arg.ProjectArea, monitor);
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }
    
        /// <summary>
        /// Shows the fetched predefined query in this explorer; a failed fetch is reported, a
        /// cancelled one does nothing.
        /// </summary>
        private void RunQuery(QueryDescriptorHandle arg, QueryDTO result, bool isCancelled, Exception error)
        {
            if (isCancelled)
            {
                return;
            }
            // A null result with no error is reported through the same error path.
            if (error != null || result == null)
            {
                com.ibm.team.foundation.ui.ExceptionHandler.Handle(this, WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.ERROR_FETCHING_QUERIES, error);
                return;
            }
            // The project area from the handle goes with the query so the explorer shows it in
            // that area's context.
            control.ShowQuery(result, arg.ProjectArea);
        }
}
}
