/*
 * Data contracts for the answers of the build REST services. They cover status records for build
 * definitions and engines, and result records that bundle a build result with its definition,
 * engine, requests, requestor and progress. They also cover the compile and JUnit summaries of a
 * result. Lists travel wrapped in an object under a named member (statusRecords,
 * engineStatusRecords, resultRecords) rather than as bare arrays. BuildResultPresentationDTO
 * extends the result record with contributions, each paired with a content URI.
 */
using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.build.rest
{
    /// <summary>
    /// The answer of IBuildRequestCheckService.getRequestCheck: CheckingResult is null or empty
    /// when the request can go, else ERROR or WARNING with the reasons in ErrorCodes.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildRequestCheckingResultDTO : Value
    {
        /// <summary>
        /// The result is kept as a plain string, so callers compare it against ERROR or WARNING
        /// themselves and must treat null and empty alike as a pass.
        /// </summary>
        [DataMember(Name = "checkingResult")]
        public String CheckingResult { get; set; }

        [DataMember(Name = "errorCodes")]
        public String[] ErrorCodes { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildDefinitionStatusRecordDTO : Value
    {
        [DataMember(Name = "buildDefinition")]
        public BuildDefinition BuildDefinition { get; set; }

        /// <summary>
        /// OK, WARNING or ERROR; null when no build has completed.
        /// </summary>
        [DataMember(Name = "lastCompletedBuildStatus")]
        public String LastCompletedBuildStatus { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildDefinitionStatusRecordDTOArray : Value
    {
        /// <summary>
        /// Like every array here, this is null rather than empty when the message leaves the member
        /// out, so check for null before iterating.
        /// </summary>
        [DataMember(Name = "statusRecords")]
        public BuildDefinitionStatusRecordDTO[] StatusRecords { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildEngineStatusRecordDTO : Value
    {
        [DataMember(Name = "buildEngine")]
        public BuildEngine BuildEngine { get; set; }

        [DataMember(Name = "monitoringThresholdExceeded")]
        public bool MonitoringThresholdExceeded { get; set; }

        [DataMember(Name = "inProgressBuilds")]
        public BuildResult[] InProgressBuilds { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildEngineStatusRecordsDTO : Value
    {
        [DataMember(Name = "engineStatusRecords")]
        public BuildEngineStatusRecordDTO[] EngineStatusRecords { get; set; }
    }

    /// <summary>
    /// This is nested in a result record as its own object, so a record without average data has a
    /// null BuildAverageData rather than a zero time.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildAverageDataDTO : Value
    {
        /// <summary>
        /// Milliseconds.
        /// </summary>
        [DataMember(Name = "averageBuildTimeTaken")]
        public long AverageBuildTimeTaken { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class RequestorDTO : Value
    {
        [DataMember(Name = "name")]
        public String Name { get; set; }
    }

    /// <summary>
    /// A build result with its definition, engine, requests and progress, as the queue and the
    /// result lists show it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildResultRecordDTO : Value
    {
        /// <summary>
        /// The result, definition and engine are separate members, so a record can hold a result
        /// while its definition or engine is null.
        /// </summary>
        [DataMember(Name = "buildResult")]
        public BuildResult BuildResult { get; set; }

        [DataMember(Name = "buildDefinition")]
        public BuildDefinition BuildDefinition { get; set; }

        [DataMember(Name = "buildEngine")]
        public BuildEngine BuildEngine { get; set; }

        /// <summary>
        /// This is an array, so one result can list several requests; it is null, not empty, when
        /// the member is absent.
        /// </summary>
        [DataMember(Name = "buildRequests")]
        public BuildRequest[] BuildRequests { get; set; }

        [DataMember(Name = "buildAverageData")]
        public BuildAverageDataDTO BuildAverageData { get; set; }

        [DataMember(Name = "requestor")]
        public RequestorDTO Requestor { get; set; }

        [DataMember(Name = "scheduledBuild")]
        public bool ScheduledBuild { get; set; }

        /// <summary>
        /// Value members take their defaults when absent from the message: a missing
        /// percentComplete reads as 0 and a missing scheduledBuild as false, which cannot be told
        /// apart from real values.
        /// </summary>
        [DataMember(Name = "percentComplete")]
        public int PercentComplete { get; set; }

        [DataMember(Name = "currentBuildActivities")]
        public BuildActivity[] CurrentBuildActivities { get; set; }

        /// <summary>
        /// How many results the definition has.
        /// </summary>
        [DataMember(Name = "buildCount")]
        public int BuildCount { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildResultRecordDTOArray : Value
    {
        [DataMember(Name = "resultRecords")]
        public BuildResultRecordDTO[] ResultRecords { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildResultContributionDTO : Value
    {
        [DataMember(Name = "contribution")]
        public BuildResultContribution Contribution { get; set; }

        [DataMember(Name = "contentUri")]
        public String ContentUri { get; set; }
    }

    /// <summary>
    /// A build result record with the contributions that the result editor shows.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class BuildResultPresentationDTO : BuildResultRecordDTO
    {
        /// <summary>
        /// The data contract serializer writes base class members first, so this member is
        /// serialized after every member of BuildResultRecordDTO. The base must stay a data
        /// contract for its members to appear.
        /// </summary>
        [DataMember(Name = "contributions")]
        public BuildResultContributionDTO[] Contributions { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class CompileContributionDTO : Value
    {
        [DataMember(Name = "compileContribution")]
        public BuildItemHandle CompileContribution { get; set; }

        [DataMember(Name = "label")]
        public String Label { get; set; }

        [DataMember(Name = "componentName")]
        public String ComponentName { get; set; }

        [DataMember(Name = "errorCount")]
        public int ErrorCount { get; set; }

        [DataMember(Name = "warningCount")]
        public int WarningCount { get; set; }

        /// <summary>
        /// This flag is kept apart from ErrorCount, and nothing here derives one from the other, so
        /// a count above zero does not by itself say whether error details exist.
        /// </summary>
        [DataMember(Name = "hasErrorData")]
        public bool HasErrorData { get; set; }

        [DataMember(Name = "hasWarningData")]
        public bool HasWarningData { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build.rest")]
    public class JUnitComponentDTO : Value
    {
        [DataMember(Name = "name")]
        public String Name { get; set; }

        [DataMember(Name = "buildResult")]
        public BuildItemHandle BuildResult { get; set; }

        [DataMember(Name = "testCount")]
        public int TestCount { get; set; }

        [DataMember(Name = "errorCount")]
        public int ErrorCount { get; set; }

        /// <summary>
        /// The three counts are independent members, and nothing here checks that ErrorCount plus
        /// FailureCount stays within TestCount.
        /// </summary>
        [DataMember(Name = "failureCount")]
        public int FailureCount { get; set; }
    }
}
