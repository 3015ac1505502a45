using System;
using com.ibm.team.build.client.wrappers;

namespace com.ibm.team.build.events
{
    /// <summary>
    /// A click in the build result editor that concerns its build result.
    /// </summary>
    public class BuildResultEditorClickEventArgs : EventArgs
    {
        public BuildResultEditorClickEventArgs(BuildResultWrapper wrapper)
        {
            Wrapper = wrapper;
        }

        public BuildResultWrapper Wrapper { get; private set; }
    }

    /// <summary>
    /// Asks for a new work item, with the given summary and description, associated with the build
    /// result.
    /// </summary>
    public class CreateAssociateWorkItemWithTextEventArgs : BuildResultEditorClickEventArgs
    {
        public CreateAssociateWorkItemWithTextEventArgs(BuildResultWrapper wrapper, string summary, string description)
            : base(wrapper)
        {
            Summary = summary;
            Description = description;
        }

        public string Summary { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// A build result that was changed (tagged, cancelled, abandoned) or, with Deleted, removed.
    /// </summary>
    public class BuildResultUpdateEventArgument : EventArgs
    {
        public BuildResultUpdateEventArgument(BuildResultWrapper wrapper, bool deleted)
        {
            Wrapper = wrapper;
            Deleted = deleted;
        }

        public BuildResultWrapper Wrapper { get; private set; }

        public bool Deleted { get; private set; }
    }

    /// <summary>
    /// The build UI's events, shared by the parts that act on builds: the editor raises clicks
    /// that the work item parts handle, and the handlers that change build results tell the views.
    /// </summary>
    public class BuildsEventMediator
    {
        private static readonly BuildsEventMediator instance = new BuildsEventMediator();

        public static BuildsEventMediator DefaultInstance
        {
            get { return instance; }
        }

        private BuildsEventMediator()
        {
        }

        /// <summary>A work item was associated with the build result.</summary>
        public event EventHandler<BuildResultEditorClickEventArgs> AssociatedWorkItemEvent;

        /// <summary>The user asked to associate a work item with the build result.</summary>
        public event EventHandler<BuildResultEditorClickEventArgs> AssociateWorkItemClickEvent;

        public event EventHandler<BuildResultEditorClickEventArgs> WorkItemsIncludedClickEvent;

        public event EventHandler<BuildResultEditorClickEventArgs> WorkItemsReportedClickEvent;

        public event EventHandler<CreateAssociateWorkItemWithTextEventArgs> CreateAssociateWorkItemWithTextEvent;

        public event EventHandler<BuildResultUpdateEventArgument> ResultUpdateEvent;

        public void RaiseAssociatedWorkItemEvent(object sender, BuildResultEditorClickEventArgs e)
        {
            Raise(AssociatedWorkItemEvent, sender, e);
        }

        public void RaiseAssociateWorkItemClickEvent(object sender, BuildResultEditorClickEventArgs e)
        {
            Raise(AssociateWorkItemClickEvent, sender, e);
        }

        public void RaiseWorkItemsIncludedClickEvent(object sender, BuildResultEditorClickEventArgs e)
        {
            Raise(WorkItemsIncludedClickEvent, sender, e);
        }

        public void RaiseWorkItemsReportedClickEvent(object sender, BuildResultEditorClickEventArgs e)
        {
            Raise(WorkItemsReportedClickEvent, sender, e);
        }

        public void RaiseCreateAssociateWorkItemWithTextEvent(object sender, CreateAssociateWorkItemWithTextEventArgs e)
        {
            Raise(CreateAssociateWorkItemWithTextEvent, sender, e);
        }

        public void RaiseResultUpdateEvent(object sender, BuildResultUpdateEventArgument e)
        {
            Raise(ResultUpdateEvent, sender, e);
        }

        private static void Raise<T>(EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
