using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.impl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace com.ibm.team.feeds.view.javascript
{

    /// <summary>
    /// Fills an item viewer label from one aggregation bin: title, link, icon, date and an HTML
    /// body built from every entry in the bin.
    /// </summary>
    public class NewsItemViewLabelProvider : IItemViewerLabelProvider
    {

        private string fSpacerImgUrl;
        public NewsItemViewLabelProvider()
        {
            Uri spacerURI = FeedImagePool.GetImageUri("spacer.gif");
            this.fSpacerImgUrl = FeedsUtils.CreateResourceURL( spacerURI, "spacer.gif");
        }

        public void UpdateLabel(ItemViewerLabel label, object element)
        {
            // Elements of any other type leave the label untouched, as does a bin whose most
            // recent entry is null.
            if (element is NewsitemAggregationBin)
            {
                NewsItemWrapper wrapper = ((NewsitemAggregationBin)element).GetMostRecent();
                if (wrapper != null)
                {
                    label.Title = getTitle((NewsitemAggregationBin)element);
                    label.Link = wrapper.Handle.getLink();
                    label.ImageToolTip = string.Empty;
                    label.Image = wrapper.Icon;
                    label.Description = getDescription((NewsitemAggregationBin)element, label);
                    label.Date = wrapper.Handle.LastUpdatedDate.LocalDateTime;
                }

            }
        }

        private string getTitle(NewsitemAggregationBin element)
        {
            string title = string.Empty;
            if (element == null)
                return title;

            // The count prefix appears only for bins of two or more, e.g. three entries give "[3]
            // " before the newest title.
            if (element.GetItems().Count > 1){
                title += "[" + element.GetItems().Count + "] ";
            }
            NewsItemWrapper item = element.GetMostRecent();
            title += item.Handle.getTitle();

            return title;
        }

        private string getDescription(NewsitemAggregationBin element, ItemViewerLabel label)
        {
            PageInfo page = new PageInfo();
            page.IsEmbeddeble = true;
            NewsContentProvider provider = new NewsContentProvider();
            if (element == null){
                return string.Empty;
            }
            StringBuilder toRet = new StringBuilder();
            List<NewsItemWrapper> items = element.GetItems();
            // Sorts the bin's own list in place, newest first, so the body lists entries in that
            // order.
            items.Sort(new NewsItemDateComparer());
            for (int i = 0; i < items.Count; i++){
                NewsItemWrapper item = items[i];                
                // A single entry gets no date box; with several, each entry after the first is
                // preceded by a line break and then its date box.
                if (items.Count > 1){
                    toRet.Append((i > 0 ? "<br/>" : ""));
                    renderTimelineDateBox(toRet, item.LastUpdateDate);
                }
                provider.generateContentAsHTML(label.CSS, toRet, item.Handle, page); //$NON-NLS-1$
            }
            return toRet.ToString();
        }
        
        /// <summary>
        /// The spacer image is one pixel high and only draws the separator lines under the date.
        /// </summary>
        private void renderTimelineDateBox(StringBuilder strBuf, DateTime d){            
            
            strBuf.Append("<div class=\"timelineBoxSubTitle\" style=\"font-weight: normal;\">"  //$NON-NLS-1$
                + MediumDateFormat(d) + "</div>");						       //$NON-NLS-1$
            strBuf.Append("<div class=\"timelineBoxSeparator1\" style=\"margin-left: 0px;\"><img src=\"" +this.fSpacerImgUrl
             +"\" height=\"1\" /></div>\n");							           //$NON-NLS-1$
            strBuf.Append("<div class=\"timelineBoxSeparator2\" style=\"margin-left: 0px;\"><img src=\"" +  this.fSpacerImgUrl //$NON-NLS-1$
                + "\" height=\"1\" /></div>\n");					          //$NON-NLS-1$
            
        }
        private string MediumDateFormat(DateTime date)
        {
            // The "f" format is the full date with short time of the current culture.
            return string.Format("{0:f}",date);
        }

    }

    class NewsItemDateComparer : Comparer<NewsItemWrapper>
    {
        public override int Compare(NewsItemWrapper x, NewsItemWrapper y)
        {
            // Arguments are swapped so later dates sort first.
            return y.LastUpdateDate.CompareTo(x.LastUpdateDate);

        }

    }

}
