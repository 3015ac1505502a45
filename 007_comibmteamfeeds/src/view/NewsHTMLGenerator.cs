using System.Collections.Generic;
using System.Net;
using System.Text;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.view
{
    /// <summary>
    /// Renders one news item as HTML: its title as a link (unless embedded) and its description,
    /// with the style rules these need.
    /// </summary>
    public class NewsHTMLGenerator
    {
        private readonly NewsItem news;

        public NewsHTMLGenerator(NewsItem news)
        {
            this.news = news;
        }

        public void generate(Dictionary<string, string> head, StringBuilder body, PageInfo info)
        {
            head[".newsTitle"] = "font-weight: bold; margin-bottom: 4px;";
            head[".newsDescription"] = "margin-bottom: 4px;";
            if (!info.IsEmbeddeble)
            {
                string title = WebUtility.HtmlEncode(news.getTitle() ?? string.Empty);
                string link = news.getLink();
                body.Append("<div class=\"newsTitle\">");
                body.Append(link != null ? "<a href=\"" + WebUtility.HtmlEncode(link) + "\">" + title + "</a>" : title);
                body.Append("</div>\n");
            }
            body.Append("<div class=\"newsDescription\">").Append(news.getDescription()).Append("</div>\n");
        }
    }
}
