/*
 * Wraps one change summary review entry for display in a details pane, keeping that entry fixed
 * and adding settable display fields that start out null.
 */
using com.ibm.team.filesystem.changesummary.data;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.filesystem.changesummary.view {
    /// <summary>
    /// This is the review entry(object) for DetailsPane UI
    /// </summary>
    public class DetailPaneViewItem {

        /// <summary>
        /// Reads ItemId from the entry right away, so a null entry throws here instead of later.
        /// </summary>
        public DetailPaneViewItem(ChangeSummaryReviewEntry reviewEntry) {
            this.reviewEntry = reviewEntry;
            changeSetItemId = reviewEntry.ItemId;
        }

        // UI only attributes
        public string Comment { get; set; }

        public ScmHandle CreatorHandle { get; set; }

        public string Author { get; set; }

        public string LastModifiedDate { get; set; }

        private readonly string changeSetItemId;

        private readonly ChangeSummaryReviewEntry reviewEntry;

        public ChangeSummaryReviewEntry ReviewEntry {
            get { return reviewEntry; }
        }

    }
}
