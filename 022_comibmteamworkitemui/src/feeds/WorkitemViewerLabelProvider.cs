/*
 * Colors work item feed labels. High-severity items are dark red, items whose relation to the user
 * is owner are dark blue, and all others take their channel's color, or Color.Empty when there is
 * no channel.
 */
using System;
using com.ibm.team.feeds.utils;
using com.ibm.team.feeds.view.labelprovider;
using System.Drawing;

namespace com.ibm.team.workitem.ui.feeds
{
    class WorkitemViewerLabelProvider : DefaultItemViewerLabelProvider
    {
        private readonly Color HIGH_SEVERITY_COLOR = Color.FromArgb(128, 0, 0); // red
        private readonly Color MYCOLOR = Color.FromArgb(0, 0, 128); // blue
        
        private const String WORKITEM_TYPE_NAMESPACE = "http://www.ibm.com/team/Feed";
        private const String WORKITEM_SEVERITY = "severity";
        
        /// <summary>
        /// Matched with case-sensitive Equals, so a lower-case "critical" does not count as high.
        /// </summary>
        private static readonly String[] HIGH_SEVERITIES = new string[] { "Major", "Critical", "Blocker" };

        public override System.Drawing.Color GetLabelColor(com.ibm.team.feeds.impl.NewsItemWrapper newsItemWrapper) {
            com.ibm.team.feeds.model.NewsItem item = newsItemWrapper.Handle;
            String severity = item.getCustomAttribute(WORKITEM_TYPE_NAMESPACE, WORKITEM_SEVERITY);
            if (severity != null) {
                // Severity is checked before ownership, so a "Blocker" item the user owns is shown
                // red, not blue.
                foreach (String high in HIGH_SEVERITIES) {
                    if (high.Equals(severity)) {
                        return HIGH_SEVERITY_COLOR;
                    }
                }
            }
            String fromRelation = ClientFeedUtils.INSTANCE.getRelation(item);
            if (com.ibm.team.feeds.FeedsConstants.SUBJREL_OWNER.Equals(fromRelation)) {
                return MYCOLOR;
            }
            if (item.getChannel() != null)
                return item.getChannel().getColor();
            else return System.Drawing.Color.Empty;
        }
    }
}
