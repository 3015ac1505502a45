using System.Collections.Generic;
using System.Windows.Threading;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.client.wrappers.tests;
using com.ibm.team.build.data;
using com.ibm.team.build.events;
using com.ibm.team.build.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.build.ui.editors.buildresult
{
    /// <summary>
    /// The data of a build result editor: the build result and what its tabs show of it. The tabs
    /// fetch their part on worker threads through the Set/Get methods and read the view objects.
    /// </summary>
    public class BuildResultEditorData
    {
        private readonly IBuildResultEditor editor;
        private BuildResultWrapper result;

        /// <summary>
        /// The result must have been read whole (BuildClient.GetBuildResultWrapper), with its
        /// contributions; the work item lists are made from it at once.
        /// </summary>
        public BuildResultEditorData(IBuildResultEditor editor, BuildResultWrapper result)
        {
            this.editor = editor;
            SetWorkItemContributionData(null, result);
        }

        public BuildActivityViewObject BrActivityViewObject { get; private set; }

        public LogViewObject LogViewObject { get; private set; }

        public TestsViewObject TestsViewObject { get; private set; }

        public WorkItemViewObject WorkItemIncludedViewObj { get; private set; }

        public WorkItemViewObject WorkItemReportedViewObj { get; private set; }

        public IBuildResultEditor GetController()
        {
            return editor;
        }

        public BuildResultWrapper GetBuildResultWrapper()
        {
            return result;
        }

        private ITeamRepository Repository
        {
            get { return TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(result.RepositoryURL); }
        }

        public void SetActivitiesTabData(IProgressMonitor monitor)
        {
            List<BuildActivityWrapper> activities = result.BuildActivityId == null ? new List<BuildActivityWrapper>()
                : BuildClient.DefaultInstance.GetBuildResultActivityWrappers(Repository, result.BuildActivityId, monitor);
            BrActivityViewObject = new BuildActivityViewObject(activities);
        }

        /// <summary>
        /// The log files among the result's contributions.
        /// </summary>
        public void SetLogContributorTabData(Dispatcher dispatcher, IProgressMonitor monitor)
        {
            List<DownloadItem> logs = new List<DownloadItem>();
            foreach (BuildResultContributionWrapper contribution in BuildClient.DefaultInstance.FilterBuildResultContributions(result.BuildResultContributionWrappers, IBuildResultContribution.LOG, monitor))
            {
                logs.Add(new DownloadItem(contribution));
            }
            LogViewObject = new LogViewObject(logs);
        }

        /// <summary>
        /// The JUnit results of the result, by component.
        /// </summary>
        public List<JUnitTestComponentWrapper> GetTestContributionData(IProgressMonitor monitor)
        {
            return BuildClient.DefaultInstance.GetBuildResultJUnitTestComponents(Repository, result.BuildResultContributionsItemId,
                result.BuildResultContributionWrappers ?? new List<BuildResultContributionWrapper>(), monitor);
        }

        public void SetTestContributorData(Dispatcher dispatcher, List<JUnitTestComponentWrapper> components)
        {
            TestsViewObject = new TestsViewObject(components);
        }

        /// <summary>
        /// Reads the result again from the server, e.g. after a work item was associated with it.
        /// </summary>
        public BuildResultWrapper RefetchBuildResultWrapper(IProgressMonitor monitor)
        {
            return BuildClient.DefaultInstance.GetBuildResultWrapper(Repository, result.ItemId, monitor);
        }

        /// <summary>
        /// Takes the result (as read again) and makes the lists of its included and reported work
        /// items from its work item links.
        /// </summary>
        public void SetWorkItemContributionData(Dispatcher dispatcher, BuildResultWrapper result)
        {
            this.result = result;
            WorkItemIncludedViewObj = new WorkItemViewObject(BuildUIResources.WorkItemsIncluded, WorkItems(IBuildResultContribution.INCLUDED_WORKITEMS,
                obj => BuildsEventMediator.DefaultInstance.RaiseWorkItemsIncludedClickEvent(this, new BuildResultEditorClickEventArgs(this.result))));
            WorkItemReportedViewObj = new WorkItemViewObject(BuildUIResources.WorkItemsReported, WorkItems(IBuildResultContribution.REPORTED_WORKITEMS,
                obj => BuildsEventMediator.DefaultInstance.RaiseWorkItemsReportedClickEvent(this, new BuildResultEditorClickEventArgs(this.result))));
        }

        /// <summary>
        /// The work item links of the type; a click on one runs the handler (the work item parts
        /// show the build's work items of that type), not the link's URL.
        /// </summary>
        private List<URLItem> WorkItems(string linkType, URLClickHandler handler)
        {
            List<URLItem> items = new List<URLItem>();
            if (result.PresentationBuildResultContributionWrappers != null)
            {
                foreach (BuildResultContributionWrapper link in result.PresentationBuildResultContributionWrappers)
                {
                    if (linkType.Equals(link.ContributionTypeId))
                    {
                        items.Add(new URLItem(link.Label, link.getURLPropVal(), handler, URLType.GeneralURI));
                    }
                }
            }
            return items;
        }
    }
}
