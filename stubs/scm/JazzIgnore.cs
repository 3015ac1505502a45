// The ignore rules of a sandbox, as both stand-ins of the SCM daemon read them (this tool's
// DaemonService and, built as a linked file, the in-process SandboxDaemon of stubs/RepositoryServer):
// the ".jazzignore" file of a folder holds "core.ignore" for the folder's own entries and
// "core.ignore.recursive" for all below it, each pattern in braces ("*" and "?" wildcards).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace stubs.scm
{
    static class JazzIgnore
    {
        /// <summary>The files and folders of the sandbox (relative paths) that its .jazzignore files keep out, the metadata left out.</summary>
        public static string[] IgnoredPaths(string sandbox)
        {
            return Directory.GetFileSystemEntries(sandbox, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(sandbox.TrimEnd(Path.DirectorySeparatorChar).Length + 1).Replace(Path.DirectorySeparatorChar, '/'))
                .Where(r => !r.StartsWith(".jazz5") && !r.StartsWith(".metadata") && IsIgnored(sandbox, r)).ToArray();
        }

        /// <summary>The property's entry in the text of a .jazzignore file, continued lines included.</summary>
        public static Match Property(string text, string property)
        {
            return Regex.Match(text, "^" + Regex.Escape(property) + @"\s*=((?:[^\n]*\\\r?\n)*[^\n]*)", RegexOptions.Multiline);
        }

        public static IEnumerable<string> Patterns(string jazzignore, string property)
        {
            if (!File.Exists(jazzignore)) return new string[0];
            Match match = Property(File.ReadAllText(jazzignore), property);
            return match.Success ? Regex.Matches(match.Groups[1].Value, @"\{([^}]*)\}").Cast<Match>().Select(m => m.Groups[1].Value) : new string[0];
        }

        private static bool Matches(string name, string pattern)
        {
            return Regex.IsMatch(name, "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
        }

        /// <summary>Whether a .jazzignore file of the entry's folder or a folder above it keeps the entry (relative to the sandbox) out.</summary>
        public static bool IsIgnored(string sandbox, string relative)
        {
            string[] segments = relative.Split('/');
            string folder = sandbox;
            for (int i = 0; i < segments.Length; i++)
            {
                string jazzignore = Path.Combine(folder, ".jazzignore");
                if (Patterns(jazzignore, "core.ignore.recursive").Any(p => Matches(segments[i], p))
                    || (i == segments.Length - 1 && Patterns(jazzignore, "core.ignore").Any(p => Matches(segments[i], p))))
                {
                    return true;
                }
                folder = Path.Combine(folder, segments[i]);
            }
            return false;
        }
    }
}
