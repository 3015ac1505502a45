/*
 * A Literal for work item severity that fixes the attribute name to internalSeverity, which
 * CompareTo uses for sort ids.
 */
using System;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class Severity : Literal
    {
        public Severity(String identifier, String displayName, Uri iconURL, ProjectAreaWorkingCopy pwc) : base(identifier, "internalSeverity", displayName, iconURL, pwc)
        {
            
        }
    }
}
