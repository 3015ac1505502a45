using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace com.ibm.team.feeds.text
{
    /// <summary>
    /// Reads XML or HTML text leniently, as feeds carry it: tags are told by name, the text
    /// between them with its entities decoded.
    /// </summary>
    public static class XMLConverter
    {
        private static readonly Regex TAG = new Regex(@"<(/?)([A-Za-z][\w:.-]*)[^>]*?(/?)>|<!--.*?-->|<![^>]*>|<\?.*?\?>", RegexOptions.Singleline);

        public static void parseHTML(XMLString xml, PlainTextHandler handler)
        {
            string source = xml.getXMLText();
            int position = 0;
            handler.beginDocument();
            foreach (Match tag in TAG.Matches(source))
            {
                handler.text(WebUtility.HtmlDecode(source.Substring(position, tag.Index - position)));
                position = tag.Index + tag.Length;
                if (tag.Groups[2].Success)
                {
                    if (tag.Groups[1].Value.Length == 0)
                    {
                        handler.startElement(tag.Groups[2].Value);
                    }
                    if (tag.Groups[1].Value.Length > 0 || tag.Groups[3].Value.Length > 0)
                    {
                        handler.endElement(tag.Groups[2].Value);
                    }
                }
            }
            handler.text(WebUtility.HtmlDecode(source.Substring(position)));
            handler.endDocument();
        }
    }

    /// <summary>
    /// Gathers the text of a document: line breaks for br, p and div elements, no markup.
    /// </summary>
    public class PlainTextHandler
    {
        private readonly StringBuilder buffer = new StringBuilder();

        public void beginDocument()
        {
            buffer.Length = 0;
        }

        public void endDocument()
        {
        }

        public void startElement(string name)
        {
            if (name.ToLowerInvariant() == "br")
            {
                buffer.Append('\n');
            }
        }

        public void endElement(string name)
        {
            string lower = name.ToLowerInvariant();
            if ((lower == "p" || lower == "div") && buffer.Length > 0 && buffer[buffer.Length - 1] != '\n')
            {
                buffer.Append('\n');
            }
        }

        public void text(string value)
        {
            buffer.Append(value);
        }

        public string getText()
        {
            return buffer.ToString().Trim();
        }
    }

    /// <summary>
    /// Writes plain text as HTML, its markup characters escaped and its line breaks as br.
    /// </summary>
    public class HTMLOutputHandler
    {
        private readonly StringBuilder html = new StringBuilder();

        public void beginDocument()
        {
            html.Length = 0;
        }

        public void text(string value)
        {
            html.Append(WebUtility.HtmlEncode(value ?? string.Empty).Replace("\n", "<br/>"));
        }

        public void endDocument()
        {
        }

        public XMLString getHTML()
        {
            return XMLString.createFromXMLText(html.ToString());
        }
    }
}
