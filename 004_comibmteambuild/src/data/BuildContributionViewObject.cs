using System.Collections.Generic;

namespace com.ibm.team.build.data
{
    /// <summary>
    /// What the build result editor shows of one kind of contribution of its build result: a name
    /// and the links of the contributions.
    /// </summary>
    public class BuildContributionViewObject
    {
        public BuildContributionViewObject(string name, List<URLItem> items)
        {
            Name = name;
            Items = items;
        }

        public string Name { get; private set; }

        public List<URLItem> Items { get; private set; }
    }

    /// <summary>
    /// The work items of a build result, of one link type (included in the build, or reported
    /// against it).
    /// </summary>
    public class WorkItemViewObject : BuildContributionViewObject
    {
        public WorkItemViewObject(string name, List<URLItem> workItems)
            : base(name, workItems)
        {
        }

        public List<URLItem> WorkItemsList
        {
            get { return Items; }
        }
    }

    /// <summary>
    /// The log files of a build result.
    /// </summary>
    public class LogViewObject
    {
        public LogViewObject(List<DownloadItem> downloads)
        {
            Downloads = downloads;
        }

        public List<DownloadItem> Downloads { get; private set; }
    }
}
