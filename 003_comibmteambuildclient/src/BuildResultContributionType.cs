/*
 * Keeps string identifiers for build results in one static class: the first group names
 * contribution and link kinds, the second names build result properties.
 */
using System;

namespace com.ibm.team.build.client
{
    public static class BuildResultContributionType
    {
        // the well known build result contribution types
        public static String IncludedWorkitems = "com.ibm.team.build.linktype.includedWorkItems";    // included
        public static String ReportedWorkitems = "com.ibm.team.build.linktype.reportedWorkItems";    // reported
        public static String Log = "com.ibm.team.build.common.model.IBuildResultContribution.log";
        public static String Externallink = "com.ibm.team.build.common.model.IBuildResultContribution.link";
        public static String Artifact = "com.ibm.team.build.common.model.IBuildResultContribution.artifact";
        /// <summary>
        /// The JUnit test suite and compile entries name a contribution type alone, with no suffix
        /// after a dot.
        /// </summary>
        public static String Junittestsuite = "com.ibm.team.build.common.model.IJUnitTestSuiteContribution";
        public static String Compilation = "com.ibm.team.build.common.model.ICompileContribution";
        public static String Url = "com.ibm.team.build.common.model.IBuildResultContribution.url";

        // the well known build result properties
        public static String SNAPSHOT = "buildSnapshot";
        public static String FIXED_WORKITEMS = "fixedWorkItems";
        public static String WORKITEMS_IN_BUILD = "WorkItemsInBuild";
        public static String WORKITEMS_AGAINST_BUILD = "WorkItemsAgainstBuild";
        public static String BUILD_WORKSPACE = "buildWorkspace";
        public static String POST_BUILD_DELIVER_TARGET = "postBuildDeliverTarget";
    }
}
