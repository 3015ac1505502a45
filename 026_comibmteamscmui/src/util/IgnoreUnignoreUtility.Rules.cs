using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.filesystem.rest.client.resource;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.util
{
    // The rules that the ignore and unignore windows make and find.
    public partial class IgnoreUnignoreUtility
    {
        public const string SCOPE_LOCAL = "directory-local";
        public const string SCOPE_RECURSIVE = "directory-recursive";

        /// <summary>
        /// One rule per folder and name (a file's name, or "*" and its extension), kept in the
        /// .jazzignore of the file's folder.
        /// </summary>
        public static List<Pattern> PatternsFor(string sandbox, IEnumerable<string> files, bool byExtension, bool recursive)
        {
            List<Pattern> patterns = new List<Pattern>();
            foreach (string file in files)
            {
                string name = byExtension ? "*" + Path.GetExtension(file) : Path.GetFileName(file);
                string ignoreFile = Path.Combine(Path.GetDirectoryName(file), JAZZIGNORE_FILE);
                if (!patterns.Any(p => p.Name == name && ResilientPath.Equals(p.Directory, Path.GetDirectoryName(file))))
                {
                    patterns.Add(new Pattern(sandbox, name, recursive ? SCOPE_RECURSIVE : SCOPE_LOCAL, null, ignoreFile));
                }
            }
            return patterns;
        }

        /// <summary>
        /// The rules that ignore any of the files: those of the .jazzignore in a file's own
        /// folder, and the recursive ones of the folders above it up to the share folder. Each
        /// rule's path is its folder relative to the sandbox.
        /// </summary>
        public static List<JazzIgnoreRuleDTO> RulesIgnoring(string sandbox, string shareDir, IEnumerable<string> files)
        {
            List<JazzIgnoreRuleDTO> found = new List<JazzIgnoreRuleDTO>();
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string directory = Path.GetDirectoryName(file);
                bool ownFolder = true;
                while (directory != null && ResilientPath.IsSameOrChildOf(directory, shareDir ?? sandbox))
                {
                    foreach (KeyValuePair<string, string> rule in ReadRules(Path.Combine(directory, JAZZIGNORE_FILE)))
                    {
                        bool applies = rule.Value == SCOPE_RECURSIVE || ownFolder;
                        string relative = ResilientPath.GetRelativePath(directory, sandbox);
                        if (applies && WildcardSearchUtil.IsMatch(name, rule.Key)
                            && !found.Any(r => r.Pattern == rule.Key && PathUtil.GetResourcePath(r.Path) == relative))
                        {
                            found.Add(new JazzIgnoreRuleDTO
                            {
                                Pattern = rule.Key,
                                Scope = rule.Value,
                                Path = new PathDTO { Segments = relative.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries) }
                            });
                        }
                    }
                    ownFolder = false;
                    directory = Path.GetDirectoryName(directory);
                }
            }
            return found;
        }

        /// <summary>
        /// The rules of a .jazzignore file as pattern and scope: the braced names after
        /// core.ignore (this folder) and core.ignore.recursive (and below).
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> ReadRules(string ignoreFile)
        {
            if (!File.Exists(ignoreFile))
            {
                yield break;
            }
            string scope = null;
            foreach (string line in File.ReadAllLines(ignoreFile))
            {
                string text = line.Trim();
                if (text.StartsWith("#"))
                {
                    continue;
                }
                if (text.StartsWith("core.ignore.recursive") || text.StartsWith("core.global.ignore"))
                {
                    scope = SCOPE_RECURSIVE;
                }
                else if (text.StartsWith("core.ignore"))
                {
                    scope = SCOPE_LOCAL;
                }
                if (scope == null)
                {
                    continue;
                }
                foreach (Match match in Regex.Matches(text, @"\{([^\}]*)\}"))
                {
                    yield return new KeyValuePair<string, string>(match.Groups[1].Value, scope);
                }
            }
        }
    }
}
