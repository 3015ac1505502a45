/*
 * Ties the work item click handling to a menu contribution extension for BuildResultWrapper, so
 * the handler is created when the extension is constructed.
 */
using com.ibm.team.foundation.ui.contributionloader;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.workitem.build.handlers;

namespace com.ibm.team.workitem.build.menucontributions
{
    class BRWorkItemClickEventSubscriber : MenuContributionExtension
    {
        public BRWorkItemClickEventSubscriber()
            : base(typeof(BuildResultWrapper))
        {
            new WorkItemsClickHandler();
        }
    }
}
