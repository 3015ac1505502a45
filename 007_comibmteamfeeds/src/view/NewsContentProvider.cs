/*
 * Renders a NewsItem in three forms: as HTML, through NewsHTMLGenerator, into the given head map
 * and body builder; as plain text; and as a title. Input that is not a NewsItem leaves head and
 * body untouched, gives an empty string for text and gives null for the title.
 */
using System.Collections.Generic;
using System.Text;
using com.ibm.team.feeds.model;
using com.ibm.team.feeds.impl;

namespace com.ibm.team.feeds.view
{
    class NewsContentProvider
    {

        public void generateContentAsHTML(Dictionary<string,string> head, StringBuilder body, object input, PageInfo info)
        {
            if (input is NewsItem)
            {
              NewsItem news = (NewsItem)input;
              NewsHTMLGenerator generator = new NewsHTMLGenerator(news);
              generator.generate(head, body, info);
            }
        }

         public string generateContentAsText(object input)
         {
             if (input is NewsItem)
             {
                 NewsItem news = (NewsItem)input;
                 // The plain-text form is just the title, the same value generateTitle returns.
                 return news.getTitle();
             }

             return string.Empty;
         }

        public string generateTitle(object input)
        {
            if (input is NewsItem)
            {
                NewsItem news = (NewsItem)input;
                return news.getTitle();
            }

            return null;
        }

    }
}
