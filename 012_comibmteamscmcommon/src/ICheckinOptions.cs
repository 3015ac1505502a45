using System;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// Represents the configured checkin behavior.
    /// </summary>
    public interface ICheckinOptions
    {
        /// <summary>
        /// Indicates whether the checkin configuration uses automatic checkin.
        /// </summary>
        Boolean AutoCheckin { get; set; }
        
        /// <summary>
        /// Indicates whether the checkin configuration uses non-atomic commit mode.
        /// </summary>
        Boolean NonAtomicCommit { get; set; }

        /// <summary>
        /// Indicates the threshold that will trigger a non-atomic commit.
        /// The threshold represents the maximum number of files that are candidates for checkin, before a non-atomic commit will occur.
        /// </summary>
        int NonAtomicCommitThreshold { get; set; }
    }
}
