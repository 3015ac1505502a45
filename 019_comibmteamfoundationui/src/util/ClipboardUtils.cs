using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Windows;

namespace com.ibm.team.foundation.ui.util
{
    /// <summary>
    /// Puts text and links on the clipboard; a link goes as plain text, HTML and RTF so that each
    /// application pastes the richest form it takes.
    /// </summary>
    public static class ClipboardUtils
    {
        public static void CopyToClipboardAsText(string text)
        {
            Clipboard.SetText(text ?? String.Empty);
        }

        /// <summary>
        /// Copies the text as a link to url; the plain text form is the text and the url.
        /// </summary>
        public static void CopyToClipboard(string text, string url)
        {
            DataObject data = new DataObject();
            data.SetData(DataFormats.UnicodeText, String.IsNullOrEmpty(url) ? text : text + " " + url);
            data.SetData(DataFormats.Html, StringToHtmlObjectConverter(text, url));
            data.SetData(DataFormats.Rtf, StringToRtfObjectConverter(text, url));
            Clipboard.SetDataObject(data, true);
        }

        /// <summary>
        /// The clipboard HTML format (header with byte offsets, then the fragment) of a link.
        /// </summary>
        public static string StringToHtmlObjectConverter(string text, string url)
        {
            return HtmlFragment("<a href=\"" + WebUtility.HtmlEncode(url) + "\">" + WebUtility.HtmlEncode(text) + "</a>");
        }

        /// <summary>
        /// Copies several links at once: the plain text form is the given text, the HTML and RTF
        /// forms hold each link (its text and url, in order) on a line of its own.
        /// </summary>
        public static void CopyToClipboard(string text, System.Collections.Generic.IDictionary<string, Uri> links)
        {
            StringBuilder html = new StringBuilder();
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0");
            foreach (System.Collections.Generic.KeyValuePair<string, Uri> link in links)
            {
                string url = link.Value != null ? link.Value.ToString() : String.Empty;
                html.Append("<a href=\"").Append(WebUtility.HtmlEncode(url)).Append("\">").Append(WebUtility.HtmlEncode(link.Key)).Append("</a><br>");
                rtf.Append(@"{\field{\*\fldinst{HYPERLINK """).Append(EscapeRtf(url)).Append(@"""}}{\fldrslt{\ul ").Append(EscapeRtf(link.Key)).Append(@"}}}\par ");
            }
            DataObject data = new DataObject();
            data.SetData(DataFormats.UnicodeText, text ?? String.Empty);
            data.SetData(DataFormats.Html, HtmlFragment(html.ToString()));
            data.SetData(DataFormats.Rtf, rtf.Append('}').ToString());
            Clipboard.SetDataObject(data, true);
        }

        private static string HtmlFragment(string fragment)
        {
            const string header = "Version:0.9\r\nStartHTML:{0:0000000000}\r\nEndHTML:{1:0000000000}\r\nStartFragment:{2:0000000000}\r\nEndFragment:{3:0000000000}\r\n";
            string before = "<html><body><!--StartFragment-->";
            string after = "<!--EndFragment--></body></html>";
            int headerLength = String.Format(CultureInfo.InvariantCulture, header, 0, 0, 0, 0).Length;
            int startHtml = headerLength;
            int startFragment = startHtml + Encoding.UTF8.GetByteCount(before);
            int endFragment = startFragment + Encoding.UTF8.GetByteCount(fragment);
            int endHtml = endFragment + Encoding.UTF8.GetByteCount(after);
            return String.Format(CultureInfo.InvariantCulture, header, startHtml, endHtml, startFragment, endFragment) + before + fragment + after;
        }

        /// <summary>
        /// An RTF document holding the text as a hyperlink field to url.
        /// </summary>
        public static string StringToRtfObjectConverter(string text, string url)
        {
            return @"{\rtf1\ansi\deff0{\field{\*\fldinst{HYPERLINK """ + EscapeRtf(url) + @"""}}{\fldrslt{\ul " + EscapeRtf(text) + "}}}}";
        }

        private static string EscapeRtf(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value ?? String.Empty)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    sb.Append('\\').Append(c);
                }
                else if (c > 127)
                {
                    sb.Append(@"\u").Append((int)c).Append('?');
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
    }
}
