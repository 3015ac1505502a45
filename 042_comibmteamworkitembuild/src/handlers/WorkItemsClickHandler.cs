/*
 * Connects three click events from the default BuildsEventMediator to the matching
 * WorkItemBuildCommandHandler commands, passing along the wrapper carried by each event's
 * arguments. Subscription happens in the constructor, so creating an instance is enough to start
 * handling clicks.
 */
using System;
using com.ibm.team.build.events;
using EventArgs = System.EventArgs;
using com.ibm.team.workitem.build.commands;

namespace com.ibm.team.workitem.build.handlers
{
    class WorkItemsClickHandler
    {
        public WorkItemsClickHandler()
        {
            // The long-lived mediator instance holds these delegates, which keeps this object
            // reachable even when its creator keeps no reference to it.
            BuildsEventMediator.DefaultInstance.WorkItemsIncludedClickEvent += new EventHandler<BuildResultEditorClickEventArgs>(WorkItemsIncludedClicked);
            BuildsEventMediator.DefaultInstance.WorkItemsReportedClickEvent += new EventHandler<BuildResultEditorClickEventArgs>(WorkItemsReportedClicked);
            BuildsEventMediator.DefaultInstance.AssociateWorkItemClickEvent += new EventHandler<BuildResultEditorClickEventArgs>(AssociateWorkItemClicked);
        }

        private void WorkItemsReportedClicked(Object sender, EventArgs e)
        {
            // A null argument carries no wrapper, so the click is ignored instead of running a
            // command.
            if (e == null)
                return;

            BuildResultEditorClickEventArgs brClickEventArgs = e as BuildResultEditorClickEventArgs;
            // The three handlers differ only in which command receives the wrapper.
            WorkItemBuildCommandHandler.Run_ShowReportedWorkItems(brClickEventArgs.Wrapper);
        }

        private void WorkItemsIncludedClicked(Object sender, EventArgs e)
        {
            if (e == null)
                return;

            BuildResultEditorClickEventArgs brClickEventArgs = e as BuildResultEditorClickEventArgs;
            WorkItemBuildCommandHandler.Run_ShowIncludedWorkItems(brClickEventArgs.Wrapper);
        }

        private void AssociateWorkItemClicked(Object sender, EventArgs e)
        {
            if (e == null)
                return;

            BuildResultEditorClickEventArgs brClickEventArgs = e as BuildResultEditorClickEventArgs;
            WorkItemBuildCommandHandler.Run_AssociateWorkItem(brClickEventArgs.Wrapper);
        }
    }
}
