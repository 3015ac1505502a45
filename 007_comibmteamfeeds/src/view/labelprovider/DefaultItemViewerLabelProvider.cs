/*
 * Fills an ItemViewerLabel for a bin of aggregated news items. Title, link, icons, date and colour
 * come from the bin's most recent item. The description is HTML that renders every item, newest
 * first, through NewsContentProvider. When a bin holds more than one item, each item is preceded
 * by a timeline date box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using com.ibm.team.feeds;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.impl;
using com.ibm.team.feeds.aggregator;
using com.ibm.team.feeds.view.javascript;
using com.ibm.team.feeds.resources;
using com.ibm.team.feeds.utils;
using com.ibm.team.feeds.text;


namespace com.ibm.team.feeds.view.labelprovider
{
    public class DefaultItemViewerLabelProvider : IItemViewerLabelProvider
    {
        /// <summary>
        /// Navy (red 0, green 0, blue 128), used for items whose relation is owner.
        /// </summary>
        private readonly System.Drawing.Color MYCOLOR = System.Drawing.Color.FromArgb(0x00, 0x00, 0x80);

        private string fSpacerImgUrl;

        /// <summary>
        /// The spacer image URL is resolved once here and reused in every date box.
        /// </summary>
        public DefaultItemViewerLabelProvider()
        {
            var imgUri = FeedImagePool.GetImageUri("spacer.gif");
            fSpacerImgUrl = FeedsUtils.CreateResourceURL(imgUri, "spacer.gif");
        }

        /// <summary>
        /// Elements that are not bins, and bins without a most recent item, leave the label
        /// unchanged.
        /// </summary>
        public void UpdateLabel(ItemViewerLabel label, Object element)
        {
            if (element is NewsitemAggregationBin)
            {
                NewsItemWrapper wrapper = ((NewsitemAggregationBin)element).GetMostRecent();

                if (wrapper != null)
                {
                    label.Title = getTitle((NewsitemAggregationBin)element);
                    label.Link = wrapper.Handle.getLink();
                    label.ImageToolTip = string.Empty;
                    label.Image = GetImage(wrapper);
                    label.SecondaryImage = GetSecondaryImage(wrapper);
                    label.SecondaryImageTooltip = GetSecondaryImageToolTip(wrapper);
                    label.Description = getDescription((NewsitemAggregationBin)element, label);
                    label.Date = wrapper.LastUpdateDate;
                    label.Color = GetLabelColor(wrapper);
                }
            }
        }

        private String getTitle(NewsitemAggregationBin element)
        {
            String result = string.Empty;

            if (element == null)
            {
                return result;
            }

            // A bin of 3 items whose newest title is "<b>Build</b> ok" yields "[3] Build ok". A
            // single item gets no count prefix.
            if (element.GetItems().Count > 1)
            {
                result = "[" + element.GetItems().Count + "] ";
            }

            // add the title of the most recent news
            NewsItemWrapper wrapper = element.GetMostRecent();

            if (wrapper != null)
            {
                // The title is parsed as XML and reduced to plain text, so markup never reaches
                // the label title.
                result += XMLString.createFromXMLText(wrapper.Handle.getTitle()).getPlainText();
            }

            return result;
        }

        private string getDescription(NewsitemAggregationBin element, ItemViewerLabel label)
        {
            PageInfo pageInfo = new PageInfo();
            pageInfo.IsEmbeddeble = true;
            NewsContentProvider contentProvider = new NewsContentProvider();

            if (element == null)
            {
                return string.Empty;
            }

            StringBuilder strBuf = new StringBuilder();
            // Sorts the list returned by GetItems in place, newest first.
            List<NewsItemWrapper> news = element.GetItems();
            news.Sort(new NewsItemDateComparer());

            for (int i = 0; i < news.Count; i++)
            {
                NewsItemWrapper wrapper = news[i];
                // With a single item, the HTML holds only its content. With more items, the second
                // and later ones start with "<br/>", and every item gets a date box above it.
                if (news.Count > 1)
                {
                    strBuf.Append((i > 0 ? "<br/>" : ""));
                    renderTimelineDateBox(strBuf, wrapper.LastUpdateDate);
                }
                contentProvider.generateContentAsHTML(label.CSS, strBuf, wrapper.Handle, pageInfo);
            }

            return strBuf.ToString();
        }

        /// <summary>
        /// Falls back to the generic news icon when the item's category has no registered image.
        /// </summary>
        private Uri GetImage(NewsItemWrapper newsItemWrapper) 
        {
            string categoryId = newsItemWrapper.Handle.getCategory();
            Uri imgUri = FeedsIconRegistry.INSTANCE.GetImageUri(categoryId);

            if (imgUri == null)
            {
                imgUri =  FeedImagePool.GetImageUri(FeedImagePool.NEWS_ICON);
            }
            return imgUri;
        }

        private Uri GetSecondaryImage(NewsItemWrapper newsItemWrapper)
        {
            // When the wrapper is null, a null relation is passed to GetSecondaryImageUri.
            string relation = null;
            if (newsItemWrapper != null) 
            {
                relation = ClientFeedUtils.INSTANCE.getRelation(newsItemWrapper.Handle);
            }
            return FeedsUtils.GetSecondaryImageUri(relation);
        }

        private string GetSecondaryImageToolTip(NewsItemWrapper newsItemWrapper) 
        {
            string relation = null;
            if (newsItemWrapper != null) 
            {
                relation = ClientFeedUtils.INSTANCE.getRelation(newsItemWrapper.Handle);
            }
            // The tooltip is set only for a non-empty relation, which is inserted into the
            // resource format string.
            if (!string.IsNullOrEmpty(relation)) 
            {
                return String.Format(FeedsResources.DefaultItemViewLabelProvider_RELATION,relation);
            }
            return string.Empty;
        }

        /// <summary>
        /// Virtual so subclasses can change the colour. Owner relation takes priority, then the
        /// channel's colour, then Color.Empty. Unlike the helpers above, it reads the wrapper
        /// without checking for null.
        /// </summary>
        public virtual System.Drawing.Color GetLabelColor(NewsItemWrapper newsItemWrapper) 
        {
            NewsItem newsItem = newsItemWrapper.Handle;

            string relation = ClientFeedUtils.INSTANCE.getRelation(newsItem);

            if (FeedsConstants.SUBJREL_OWNER.Equals(relation))
            {
                return MYCOLOR;
            }
            
            if (newsItem.getChannel() != null) 
            {
                return newsItem.getChannel().getColor();
            }
            
            return System.Drawing.Color.Empty;           
        }

        /// <summary>
        /// Appends a subtitle with the date, followed by two separator divs that each hold a
        /// 1-pixel-high spacer image.
        /// </summary>
        private void renderTimelineDateBox(StringBuilder strBuf, System.DateTime d)
        {
            strBuf.Append("<div class=\"timelineBoxSubTitle\" style=\"font-weight: normal;\">" + MediumDateFormat(d) + "</div>");
            strBuf.Append("<div class=\"timelineBoxSeparator1\" style=\"margin-left: 0px;\"><img src=\"" + fSpacerImgUrl + "\" height=\"1\" /></div>\n");
            strBuf.Append("<div class=\"timelineBoxSeparator2\" style=\"margin-left: 0px;\"><img src=\"" + fSpacerImgUrl + "\" height=\"1\" /></div>\n");
        }

        /* Date format utility methods */
        private string MediumDateFormat(System.DateTime date)
        {
            // The "f" format gives the long date followed by the short time, in the current
            // culture.
            return String.Format("{0:f}", date);
        }

    }

    /// <summary>
    /// Sorts newest first.
    /// </summary>
    class NewsItemDateComparer : Comparer<NewsItemWrapper>
    {
        public override int Compare(NewsItemWrapper x, NewsItemWrapper y)
        {
            // Compares y to x to reverse the order: if x is 10:00 and y is 09:00, the result is
            // negative, so x comes first.
            return y.LastUpdateDate.CompareTo(x.LastUpdateDate);
        }
    }
}
