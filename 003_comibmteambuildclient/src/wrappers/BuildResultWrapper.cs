/*
 * Holds a snapshot of one build result read from a repository: its state, status, timing,
 * progress, definition and engine ids, requestor, contributions and properties. Only the
 * repository URL is given at construction; every other property is filled in by the caller
 * afterwards. The static predicates classify a state string or a wrapper's BuildState by exact,
 * case-sensitive comparison with the STATE_ constants, and IsBuildSuccess does the same for
 * BuildStatus against STATUS_OK.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.build.common.model;
using com.ibm.team.build.client.wrappers.tests;
using com.ibm.team.build.client.wrappers.compilation;


namespace com.ibm.team.build.client.wrappers
{
    /// <summary>
    /// Represent the collected result of a single build engine invocation. It represents a read-only
    /// snapshot of the state of the build and may be updated by retrieving it again
    /// </summary>
    public class BuildResultWrapper : Wrapper
    {

            /// <summary>
            /// Values expected in BuildState; the predicates below recognise IN_PROGRESS, COMPLETED
            /// and NOT_STARTED, while INCOMPLETE and CANCELED match none of them.
            /// </summary>
            public static String STATE_INPROGRESS = "IN_PROGRESS";
            public static String STATE_COMPLETED = "COMPLETED";
            public static String STATE_INCOMPLETE = "INCOMPLETE";
            public static String STATE_CANCELED = "CANCELED";
            public static String STATE_NOTSTARTED = "NOT_STARTED";


            /// <summary>
            /// Values expected in BuildStatus; only OK counts as success.
            /// </summary>
            public static String STATUS_ERROR = "ERROR";
            public static String STATUS_OK = "OK";
            public static String STATUS_WARNNG = "WARNING";

            public String OwningProjectAreaUUID{get;set;}

            public String BuildStatus { get; set;}

            public String BuildState { get; set; }
            public String Label { get; set; }
            public String Progress { get; set; }
            public long StartTime { get; set; }
            public long EstimatedCompletion { get; set; }
            public long Duration { get; set; }

            public String BuildDefinitonItemId { get; set; }
            public String BuildDefinitonId { get; set; }
            public String BuildEngineItemId { get; set; }
            public String BuildEngineId { get; set; }

            public String BuildActivityId { get; set; }
            public String Tags { get; set; }
            public String TimeInQueue { get; set; }
            public bool IsScheduledBuild { get; set; }
            public String Requestor { get; set; }
           
            public String ItemId { get; set; }
            public String BuildResultContributionsItemId { get; set; }
            

            /// <summary>
            /// Two separate contribution lists are kept; nothing in this class fills or reconciles
            /// them, so each is null until the caller assigns it.
            /// </summary>
            public List<BuildResultContributionWrapper> PresentationBuildResultContributionWrappers{get; set;}
            public List<BuildResultContributionWrapper> BuildResultContributionWrappers{get; set;}
            
            public bool PersonalBuild { get; set; }
            public int PercentComplete { get; set; }
            public String CurrentActivity { get; set; }
            public String PreviousBuild { get; set; }
            public String PreviousBuildResultContributionsItemId { get; set; }
            public bool DeleteAllowed { get; set; }
            public int History { get; set; }
            public String workspaceUUID { get; set; }

            public List<BuildPropertyData> BuildResultProperties { get; set; }


            private readonly String repositoryURL;

            public override String RepositoryURL
            {
                get { return repositoryURL; }
            }


            public BuildResultWrapper(String repositoryURL)
                : base()
            {
                Wrapper.AssertNotNullOrEmpty("Repository URL should not be empty or null", repositoryURL);
                this.repositoryURL = repositoryURL;
            }

            /// <summary>
            /// The wrapper overloads read wrapper.BuildState, so the wrapper must not be null,
            /// while a null state simply makes the result false.
            /// </summary>
            public static bool InProgress(BuildResultWrapper wrapper)
            {
                return InProgress(wrapper.BuildState);
            }

            public static bool InProgress(String state)
            {
                // Calling Equals on the constant keeps a null state from throwing; "in_progress"
                // in lower case returns false.
                return STATE_INPROGRESS.Equals(state);
            }

            public static bool IsCompleted(BuildResultWrapper wrapper)
            {
                return IsCompleted(wrapper.BuildState);
            }

            public static bool IsCompleted(String state)
            {
                return STATE_COMPLETED.Equals(state);
            }

            public static bool IsPending(String state)
            {
                // Pending means exactly NOT_STARTED; any other state, including null, returns
                // false.
                return STATE_NOTSTARTED.Equals(state);
            }

            public static bool IsPending(BuildResultWrapper wrapper)
            {
                return IsPending(wrapper.BuildState);
            }

            public bool IsBuildSuccess()
            {
                // A null, WARNING or ERROR status returns false.
                return STATUS_OK.Equals(BuildStatus);
            }

    }
}
