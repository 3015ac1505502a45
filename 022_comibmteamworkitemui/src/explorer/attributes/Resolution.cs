/*
 * Represents a resolution as a Literal, passing its identifier, display name, icon and working
 * copy to the base with the fixed kind string "internalResolution".
 */
using System;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.explorer.attributes;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class Resolution : Literal
    {
        public Resolution(String identifier, String displayName, Uri iconURL, ProjectAreaWorkingCopy pwc) : base(identifier, "internalResolution", displayName, iconURL, pwc) { }
    }
}
