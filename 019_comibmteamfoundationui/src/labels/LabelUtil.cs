using System;
using System.Text;

namespace com.ibm.team.foundation.ui.labels
{
    /// <summary>
    /// Makes texts fit to show as labels.
    /// </summary>
    public static class LabelUtil
    {
        private const char LeftToRightMark = '\u200E';

        /// <summary>
        /// Drops the control characters (such as line breaks and tabs), which a one-line label
        /// cannot show.
        /// </summary>
        public static string RemoveControlCharacters(string text)
        {
            if (text == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (!Char.IsControl(c))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Doubles each underscore, so a menu or label shows it rather than taking it as the mark
        /// of an access key.
        /// </summary>
        public static string PreserveAcceleratorCharacter(string text)
        {
            return text == null ? null : text.Replace("_", "__");
        }

        /// <summary>
        /// Puts a left-to-right mark after each path separator, so a path keeps its order when
        /// it holds right-to-left names.
        /// </summary>
        public static string AddLRMinFilePath(string path)
        {
            if (path == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder(path.Length + 8);
            foreach (char c in path)
            {
                sb.Append(c);
                if (c == '/' || c == '\\')
                {
                    sb.Append(LeftToRightMark);
                }
            }
            return sb.ToString();
        }
    }
}
