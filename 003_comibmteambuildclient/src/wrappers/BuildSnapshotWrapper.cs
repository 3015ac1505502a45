/*
 * Specialises the contribution wrapper for build snapshots, passing an empty component name and no
 * extended properties to the base constructor and adding a settable owning workspace item id.
 */
using System;
using com.ibm.team.build.common.model;

namespace com.ibm.team.build.client.wrappers
{
    // Wrapper for Build Snapshot contribution
    public class BuildSnapshotWrapper : BuildResultContributionWrapper
    {

        public String OwningWorkspaceItemId { get; set; }

        public BuildSnapshotWrapper(String repositoryURL, String contributionTypeId, String itemId, String contentId, long contentLength, String label)
            :base(repositoryURL, contributionTypeId, itemId, contentId, contentLength, label, string.Empty, null)
        {
        }


    }
}
