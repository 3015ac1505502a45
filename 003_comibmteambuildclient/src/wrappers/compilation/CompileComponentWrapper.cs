using System;
using System.Collections.Generic;
using com.ibm.team.build.common.model;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.build.client.wrappers.compilation
{
    public class CompileComponentWrapper
    {
        /// <summary>
        /// List of all the build result contribution Ids that have
        /// Components and the compile info
        /// </summary>
        public List<CompileContributionWrapper> CompileContributionWrappers { get; set; }

        /// <summary>
        /// component name
        /// </summary>
        public String Name { get; set; }

        public int ErrorCount { get; set; }

        public int WarningCount { get; set; }



        /// <summary>
        /// Copies the given list, so later changes to the caller's list are not seen; a null list
        /// throws. A null name becomes an empty string.
        /// </summary>
        public CompileComponentWrapper(List<CompileContributionWrapper> _ItemIds, String Name, int ErrorCount, int WarningCount)
        {
            this.CompileContributionWrappers = new List<CompileContributionWrapper>();
            this.CompileContributionWrappers.AddRange(_ItemIds);
            this.Name = (Name != null) ? Name : "";
            this.ErrorCount = ErrorCount;
            this.WarningCount = WarningCount;
        }
    }
}
