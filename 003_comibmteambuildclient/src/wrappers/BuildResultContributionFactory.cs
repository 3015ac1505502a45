/*
 * Declares string keys for build result contributions: type ids in BuildResultContributionType and
 * extended property names in BuildContributionExtendedPropType, both read by
 * BuildResultContributionWrapper. The factory class has only an empty constructor.
 */
using com.ibm.team.build.common.model;
using com.ibm.team.build.client.wrappers.tests;
using com.ibm.team.build.client.wrappers.compilation;

namespace com.ibm.team.build.client.wrappers
{
    class BuildResultContributionFactory
    {
        public BuildResultContributionFactory()
        {

        }
    }

    public abstract class BuildResultContributionType {
        public static string SNAPSHOT = "buildSnapshot";
        /// <summary>
        /// BuildResultContributionWrapper builds a content URI only for contributions with exactly
        /// this type id and a non-null content id.
        /// </summary>
        public static string FIXED_WORKITEMS = "fixedWorkItems";
        public static string WORKITEMS_IN_BUILD = "WorkItemsInBuild";
        public static string WORKITEMS_AGAINST_BUILD = "WorkItemsAgainstBuild";
        public static string BUILD_WORKSPACE = "buildWorkspace";
        public static string POST_BUILD_DELIVER_TARGET = "postBuildDeliverTarget";
    }

    public abstract class BuildContributionExtendedPropType {
        public static string FILE_NAME = "com.ibm.team.build.common.model.IBuildResultContribution.fileName";
        public static string EXTERNAL_LINK = "com.ibm.team.build.common.model.IBuildResultContribution.url";
        public static string FILE_SIZE = "com.ibm.team.build.common.model.IBuildResultContribution.fileSize";
    }
}
