using System;

namespace com.ibm.team.scm.common
{
    /// <summary>
    /// Represents the configured external compare/merge configurations relative to those provided by the Eclipse agent.
    /// </summary>
    public interface IExternalCompareOptions : IExternalCompareTool
    {
        /// <summary>
        /// Indicates whether external tool is to be used for compare and merge.
        /// </summary>
        Boolean UseExternal { get; }

        /// <summary>
        /// External compare/merge arguments, applies to both formal and simple merge.
        /// </summary>
        String CompareProperties { get; set; }

        /// <summary>
        /// Saves the external compare/merge options.
        /// </summary>
        void Save();
    }
}
