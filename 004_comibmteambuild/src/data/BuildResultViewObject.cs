/*
 * Wraps one build result as a row of the build results view, formatting the wrapper's values as
 * the columns show them. GetResults fetches a definition's results from its repository in one
 * call, keeps those that carry a requested tag and orders them latest first. Progress is reported
 * through the given monitor.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.ui;
using com.ibm.team.build.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.build.data
{
    /// <summary>
    /// A build result as a line of the build results view.
    /// </summary>
    public class BuildResultViewObject
    {
        public BuildResultViewObject(BuildResultWrapper wrapper)
        {
            Wrapper = wrapper;
        }

        public BuildResultWrapper Wrapper { get; private set; }

        public long StartTime
        {
            get { return Wrapper.StartTime; }
        }

        /// <summary>
        /// The icon is chosen by BuildUtil.GetResultIcon from the wrapped result.
        /// </summary>
        public Uri Icon
        {
            get { return BuildUtil.GetResultIcon(Wrapper); }
        }

        public string Label
        {
            get { return Wrapper.Label; }
        }

        public string State
        {
            get { return Wrapper.BuildState; }
        }

        public string Status
        {
            get { return Wrapper.BuildStatus; }
        }

        public string Started
        {
            // A start time of zero or less shows an empty cell instead of a converted date.
            get { return StartTime > 0 ? DateUtils.GetDateFromTimestamp(StartTime).ToString() : String.Empty; }
        }

        public string Duration
        {
            // Milliseconds formatted as hours, minutes and seconds; 3723000 ms shows 01:02:03.
            get { return TimeSpan.FromMilliseconds(Wrapper.Duration).ToString(@"hh\:mm\:ss"); }
        }

        public string Tags
        {
            get { return Wrapper.Tags; }
        }

        public string Engine
        {
            get { return Wrapper.BuildEngineId; }
        }

        public string Requestor
        {
            get { return Wrapper.Requestor; }
        }

        /// <summary>
        /// The results of the definition, the latest first; with a tag, only those tagged with it
        /// (tags are separated by commas or blanks, and compared ignoring case).
        /// </summary>
        public static List<BuildResultViewObject> GetResults(BuildDefinitionWrapper definition, string tag, IProgressMonitor monitor)
        {
            // The work is scaled to 100 units; the server fetch counts for 90 of them.
            monitor = ProgressMonitorUtil.BeginWork(monitor, definition.Id, 100);
            try
            {
                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(definition.RepositoryURL);
                // All results of the definition come in one call, with a reduced profile; the tag
                // filter runs afterwards on the client.
                List<BuildResultWrapper> results = BuildClient.DefaultInstance.GetBuildResultsWithReducedProfile(repository, definition.ItemId, true);
                monitor.Worked(90);
                List<BuildResultViewObject> viewObjects = new List<BuildResultViewObject>();
                // A null answer from the server gives an empty list instead of an error.
                if (results != null)
                {
                    foreach (BuildResultWrapper result in results)
                    {
                        if (String.IsNullOrEmpty(tag) || HasTag(result, tag))
                        {
                            viewObjects.Add(new BuildResultViewObject(result));
                        }
                    }
                }
                // Sorted ascending by BuildResultViewObjComparator and then reversed, giving
                // descending order, which callers rely on when they take the first entry.
                viewObjects.Sort(new BuildResultViewObjComparator());
                viewObjects.Reverse();
                return viewObjects;
            }
            finally
            {
                // Done runs in finally, so the monitor is ended even when the fetch throws.
                monitor.Done();
            }
        }

        private static bool HasTag(BuildResultWrapper result, string tag)
        {
            if (result.Tags == null)
            {
                return false;
            }
            // Tags "nightly, Release" split into "nightly" and "Release"; a tag " release " is
            // trimmed to "release" and matches the second, ignoring case. Because entries never
            // contain a comma or blank, a tag with a blank inside never matches.
            foreach (string each in result.Tags.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (String.Equals(each, tag.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
