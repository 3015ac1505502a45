/*
 * Collects the fixed identifier strings for kinds of build result contributions and for work item
 * link types, so callers compare type ids against one shared value.
 */
using System;

namespace com.ibm.team.build.client
{
    public static class IBuildResultContribution
    {
        public static String INCLUDED_WORKITEMS = "com.ibm.team.build.linktype.includedWorkItems";
        public static String REPORTED_WORKITEMS = "com.ibm.team.build.linktype.reportedWorkItems";

        public static String LOG = "com.ibm.team.build.common.model.IBuildResultContribution.log";

        public static String EXTERNALLINK = "com.ibm.team.build.common.model.IBuildResultContribution.link";

        public static String ARTIFACT = "com.ibm.team.build.common.model.IBuildResultContribution.artifact";

        public static String JUNITTESTSUITE = "com.ibm.team.build.common.model.IJUnitTestSuiteContribution";

        public static String COMPILATION = "com.ibm.team.build.common.model.ICompileContribution";

        /// <summary>
        /// Same text as BuildContributionExtendedPropType.EXTERNAL_LINK, which is used as a
        /// property-name key rather than as a type id.
        /// </summary>
        public static String URL = "com.ibm.team.build.common.model.IBuildResultContribution.url";
    }
}
