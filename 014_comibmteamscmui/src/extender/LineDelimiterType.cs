using System.ComponentModel;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
    /// <summary>
    /// LineDelimiterType defines the enums for setting the line delimiter of a file
    /// </summary>
    [TypeConverter(typeof(GlobalEnumConverter))]
    public enum LineDelimiterType
    {
        /// <summary>
        /// Hidden from the grid, so users can pick only a real delimiter.
        /// </summary>
        [Browsable(false)]
        TO_BE_SET,
        PLATFORM,
        NONE,
        CR,
        LF,
        CRLF
    }
}
