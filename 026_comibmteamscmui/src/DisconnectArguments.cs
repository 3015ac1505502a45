/*
 * Carries the arguments for a disconnect: a sandbox, whether a solution is included, and the share
 * roots.
 */
using System.Collections.Generic;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.ui.dialogs;

namespace com.ibm.team.scm.ui
{
    public class DisconnectArguments
    {
        public string Sandbox {get; set;}

        public bool IncludesSolution {get; set;}

        public IList<string> ShareRoots {get; set;}
    }
}
