/*
 * Data contracts for build model values that the build service exchanges. A CompileSource gathers
 * the errors and warnings of one compiled file as CompileProblem arrays, each problem giving a
 * line number and its message text. Each DataMember Name sets the camel-case wire name, so a C#
 * property can be renamed freely, but changing a Name changes the format.
 */
using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.build.common.model
{
    [DataContract(Namespace = "com.ibm.team.build.common.model")]
    public class BuildActivityId : Value
    {
        [DataMember(Name = "id")]
        public String Id { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.common.model")]
    public class CompileProblem : Value
    {
        [DataMember(Name = "lineNumber")]
        public int LineNumber { get; set; }

        [DataMember(Name = "messageText")]
        public String MessageText { get; set; }
    }

    /// <summary>
    /// One compiled source file of a compile package with its problems.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build.common.model")]
    public class CompileSource : Value
    {
        [DataMember(Name = "sourceName")]
        public String SourceName { get; set; }

        /// <summary>
        /// This count is stored apart from Errors, and nothing here sets it from the array's
        /// length.
        /// </summary>
        [DataMember(Name = "errorCount")]
        public int ErrorCount { get; set; }

        [DataMember(Name = "warningCount")]
        public int WarningCount { get; set; }

        [DataMember(Name = "errors")]
        public CompileProblem[] Errors { get; set; }

        [DataMember(Name = "warnings")]
        public CompileProblem[] Warnings { get; set; }
    }
}
