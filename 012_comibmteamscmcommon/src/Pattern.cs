using System;
using com.ibm.team.foundation.core.io;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// One ignore rule of a sandbox: a file name pattern (such as *.class) with its scope
    /// ("directory-local", "directory-recursive" or "project-global") and the directory whose
    /// .jazzignore file holds it.
    /// </summary>
    public class Pattern
    {
        /// <summary>
        /// The rule for <paramref name="name"/> kept in the .jazzignore file
        /// <paramref name="ignoreFile"/> of a share under <paramref name="shareRoot"/>.
        /// </summary>
        public Pattern(String sandbox, String name, String scope, String shareRoot, String ignoreFile)
        {
            Name = name;
            Scope = scope;
            ShareRoot = shareRoot;
            Directory = ResilientPath.GetDirectoryName(ignoreFile);
            Location = sandbox == null ? Directory : ResilientPath.GetRelativePath(Directory, sandbox);
        }

        /// <summary>The file name pattern, without the braces of the .jazzignore file.</summary>
        public String Name { get; private set; }

        public String Scope { get; private set; }

        /// <summary>The full path of the directory whose .jazzignore holds the rule.</summary>
        public String Directory { get; private set; }

        /// <summary>That directory relative to the sandbox root, as the ignore rules name it.</summary>
        public String Location { get; private set; }

        public String ShareRoot { get; private set; }
    }
}
