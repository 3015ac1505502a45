using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.foundation.core.utils;

namespace com.ibm.team.build.data
{
    /// <summary>
    /// The activities of a build result as the activities tab lists them: each activity followed
    /// by its child activities, indented one level deeper.
    /// </summary>
    public class BuildActivityViewObject
    {
        /// <summary>
        /// One line of the list: the activity's label (indented by its depth), start and duration.
        /// </summary>
        public class ActivityItem
        {
            public string Label { get; internal set; }
            public string Start { get; internal set; }
            public string Duration { get; internal set; }
        }

        private const string Indent = "    ";

        public List<ActivityItem> Activities { get; private set; }

        public BuildActivityViewObject(List<BuildActivityWrapper> activities)
        {
            Activities = new List<ActivityItem>();
            Dictionary<string, BuildActivityWrapper> byId = new Dictionary<string, BuildActivityWrapper>();
            HashSet<string> children = new HashSet<string>();
            foreach (BuildActivityWrapper activity in activities)
            {
                if (activity.Id != null)
                {
                    byId[activity.Id] = activity;
                }
                children.UnionWith(activity.ChildActivityIds);
            }
            foreach (BuildActivityWrapper activity in activities)
            {
                if (activity.Id == null || !children.Contains(activity.Id))
                {
                    Add(activity, 0, byId);
                }
            }
        }

        private void Add(BuildActivityWrapper activity, int depth, Dictionary<string, BuildActivityWrapper> byId)
        {
            StringBuilder label = new StringBuilder();
            for (int i = 0; i < depth; i++)
            {
                label.Append(Indent);
            }
            label.Append(activity.Label);
            Activities.Add(new ActivityItem
            {
                Label = label.ToString(),
                Start = DateUtils.GetDateFromTimestamp(activity.StartTime).ToString(),
                Duration = TimeSpan.FromMilliseconds(activity.Duration).ToString(@"hh\:mm\:ss"),
            });
            foreach (string childId in activity.ChildActivityIds)
            {
                BuildActivityWrapper child;
                if (byId.TryGetValue(childId, out child))
                {
                    Add(child, depth + 1, byId);
                }
            }
        }

        /// <summary>
        /// The selected activities as text to paste: a line for each, its label (without the
        /// indentation), start and duration separated by tabs.
        /// </summary>
        public static String getCopyStrings(IList selectedItems)
        {
            StringBuilder copy = new StringBuilder();
            foreach (object selected in selectedItems)
            {
                ActivityItem item = selected as ActivityItem;
                if (item != null)
                {
                    copy.Append(item.Label.Trim()).Append('\t').Append(item.Start).Append('\t').Append(item.Duration).AppendLine();
                }
            }
            return copy.ToString();
        }
    }
}
