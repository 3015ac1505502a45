/*
 * Turns one build activity's id, label, timing and child activity ids into a flat object whose
 * children are plain id strings.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.build.common.model;
using com.ibm.team.foundation.core.wrappers;


namespace com.ibm.team.build.client.wrappers
{
    public class BuildActivityWrapper
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
        public long Duration { get; set; }
        public List<string> ChildActivityIds { get; set; }

        public BuildActivityWrapper(String activityId, String label, long startTime, long duration, BuildActivityId[] childActivityIds)
        {
            this.Id = activityId;
            this.Label = label;
            this.StartTime = startTime;
            // Derived rather than passed in: a start of 1000 with a duration of 250 gives an end
            // of 1250, in the same unit as the inputs.
            this.EndTime = startTime + duration;
            this.Duration = duration;
            ChildActivityIds = new List<string>();
            // A null child array leaves an empty list, never null.
            if (childActivityIds == null) return;
            foreach (BuildActivityId childActivityId in childActivityIds)
            {
                ChildActivityIds.Add(childActivityId.Id);
            }
        }


    }
}
