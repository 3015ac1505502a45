/*
 * Names the two kinds of input a compare can start from: an item entry or a review entry, numbered
 * 0 and 1 by declaration order.
 */
using com.ibm.team.filesystem.changesummary.data;

using com.ibm.team.repository.common.util;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;

using System.Windows;
using com.ibm.team.filesystem.changesummary.ui;

namespace com.ibm.team.filesystem.changesummary.handler {
    /// <summary>
    /// used by ChangeSummaryView
    /// </summary>
    enum CompareEditorInputType {
        ChangeSummaryItemEntry, //Compare ChangeSummaryView_Item
        ChangeSummaryReviewEntry //Compare ChangeSummaryView_Detail
    }
}
