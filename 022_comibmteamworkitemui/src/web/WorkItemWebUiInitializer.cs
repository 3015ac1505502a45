/*
 * Sets up the work item web UI handlers and listeners; the constructors that are shown here
 * register their callbacks with the web browser event mediator.
 */
using com.ibm.team.workitem.ui.web.handler;


namespace com.ibm.team.workitem.ui.web
{
    class WorkItemWebUiInitializer
    {
        public static void MakeInitializations()
        {
            // The handler is not stored anywhere, because its constructor does the needed work by
            // registering a click listener.
            new WorkItemWebEventsHandler();
            new CreateWorkItemWebEventHandler();

            WorkItemMenuContributionOnWebListener contextMenuListener = WorkItemMenuContributionOnWebListener.DefaultInstance;
            WorkItemCommandOnWebListener commandListener = WorkItemCommandOnWebListener.DefaultInstance;
            AddWorkItemToFavoriteOnWebListener favoriteListener = AddWorkItemToFavoriteOnWebListener.DefaultInstance;
        }
    }
}
