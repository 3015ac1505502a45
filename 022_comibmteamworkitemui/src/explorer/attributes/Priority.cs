/*
 * A Literal for work item priority that fixes the attribute name to internalPriority, which
 * CompareTo uses for sort ids.
 */
using System;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class Priority : Literal
    {
        public Priority(String identifier, String displayName, Uri iconURL, ProjectAreaWorkingCopy pwc) : base(identifier, "internalPriority", displayName, iconURL, pwc)
        {
        }
    }
}
