/*
 * Matches input against a wildcard pattern, where * is any run and ? is one character, by turning
 * it into a regular expression.
 */
using System;
using System.Text.RegularExpressions;

namespace com.ibm.team.foundation.core.utils
{
    public class WildcardSearchUtil
    {
        public static bool IsMatch(String input, String pattern)
        {   
            return Regex.IsMatch(input, PreProcess(pattern));
        }

        public static bool IsMatch(String input, String pattern, RegexOptions options)
        {
            return Regex.IsMatch(input, PreProcess(pattern), options);
        }

        private static String PreProcess(String pattern)
        {
            // Escape yields \* and \?, then swapped for .* and .; with no anchors added, "a*b"
            // matches inside "xxaQbyy".
            return Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".");
        }
    }
}
