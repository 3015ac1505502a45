using System;
using System.Text.RegularExpressions;

namespace com.ibm.team.foundation.ui.util
{
    /// <summary>
    /// Turns HTML into plain text: line breaks and ends of blocks become new lines and the other
    /// tags are dropped. Character entities are left as they are, for the caller to decode.
    /// </summary>
    public static class HtmlToStringConverter
    {
        private static readonly Regex LineBreak = new Regex(@"<\s*br\s*/?\s*>|<\s*/\s*(p|div|li|h[1-6]|tr)\s*>", RegexOptions.IgnoreCase);
        private static readonly Regex Tag = new Regex(@"<[^>]*>");

        public static string Convert(string html)
        {
            if (String.IsNullOrEmpty(html))
            {
                return String.Empty;
            }
            string text = LineBreak.Replace(html, Environment.NewLine);
            return Tag.Replace(text, String.Empty);
        }
    }
}
