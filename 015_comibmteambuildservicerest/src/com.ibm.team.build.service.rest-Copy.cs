/*
 * Declares the parameter holders for the build REST service calls. Each class implements
 * IParameterWrapper and has only public fields and an empty parameterless constructor, so a caller
 * creates one, assigns the fields it needs and passes it to a method of the service interfaces in
 * the same namespace. Most classes carry a single identifier string. The status-record, engine,
 * activity, queue and results holders add a profile string. BuildRequestParms nests a
 * BuildRequestData, which in turn holds arrays of BuildReqPropertyData. Fields that are never
 * assigned keep their defaults: null for strings, arrays and Nullable values, and false for bool.
 */
using System;

using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;
using com.ibm.team.scm;
using com.ibm.team.build.rest;

namespace com.ibm.team.build.service.rest {
    /// <summary>
    /// Used as the argument of getDefiniton; defintionUUID is the only value it carries.
    /// </summary>
    public class BuildDefintionParms : IParameterWrapper {
        public String defintionUUID;

        // standard constructor
        public BuildDefintionParms () {
        }
    }

    public class BuildResultPresentationParms : IParameterWrapper {
        public String buildResultUUID;

        // standard constructor
        public BuildResultPresentationParms () {
        }
    }

    public class BuildResultActivitiesParams : IParameterWrapper {
        public String buildResultActivitiesUUID;

        // standard constructor
        public BuildResultActivitiesParams () {
        }
    }

    public class BuildResultJUnitContributionParams : IParameterWrapper {
        public String JUnitContributionUUID;

        // standard constructor
        public BuildResultJUnitContributionParams () {
        }
    }

    public class BuildResultJUnitTestClassParams : IParameterWrapper {
        public String JUnitTestClassUUID;

        // standard constructor
        public BuildResultJUnitTestClassParams () {
        }
    }

    public class BuildResultCompileContributionParams : IParameterWrapper {
        public String CompilationContributionUUID;

        // standard constructor
        public BuildResultCompileContributionParams () {
        }
    }

    public class BuildResultCompilePackageParams : IParameterWrapper {
        public String CompilePackageUUID;

        // standard constructor
        public BuildResultCompilePackageParams () {
        }
    }

    public class BuildDefinitionStatusRecordParm : IParameterWrapper {
        public String projectAreaUUID;
        /// <summary>
        /// A plain bool, unlike the Nullable flags further down, so it cannot be left unset and
        /// reads false unless assigned.
        /// </summary>
        public bool includeChildTeamAreas;
        public String profile;

        // standard constructor
        public BuildDefinitionStatusRecordParm () {
        }
    }

    /// <summary>
    /// The engine-status holder has the same shape as BuildQueueParm: a project area identifier
    /// plus a profile string.
    /// </summary>
    public class BuildEngineStatusRecordsParm : IParameterWrapper {
        public String projectAreaUUID;
        public String profile;

        // standard constructor
        public BuildEngineStatusRecordsParm () {
        }
    }

    public class BuildActivityParm : IParameterWrapper {
        public String engineUUID;
        public String profile;

        // standard constructor
        public BuildActivityParm () {
        }
    }

    public class BuildQueueParm : IParameterWrapper {
        public String projectAreaUUID;
        public String profile;

        // standard constructor
        public BuildQueueParm () {
        }
    }

    public class BuildRequestParms : IParameterWrapper {
        /// <summary>
        /// Stays null until assigned; the request details sit in the nested BuildRequestData rather
        /// than directly on this wrapper.
        /// </summary>
        public BuildRequestData requestData;

        // standard constructor
        public BuildRequestParms () {
        }
    }

    public class BuildRequestData : IParameterWrapper {
        public String definition;
        /// <summary>
        /// Nullable&lt;bool&gt; lets personalBuild and allowDuplicateRequests stay null, which is a
        /// separate state from an explicit false.
        /// </summary>
        public Nullable<bool> personalBuild;
        public Nullable<bool> allowDuplicateRequests;
        /// <summary>
        /// Properties to add or change and properties to remove go in separate arrays, and either
        /// one may stay null.
        /// </summary>
        public BuildReqPropertyData[] newOrModifiedProperties;
        public BuildReqPropertyData[] deletedProperties;

        // standard constructor
        public BuildRequestData () {
        }
    }

    public class BuildReqPropertyData : IParameterWrapper {
        public String name;
        public String value;
        public String description;
        public String kind;
        /// <summary>
        /// As in BuildRequestData, these two flags are nullable, so null is distinct from false.
        /// </summary>
        public Nullable<bool> genericEditAllowed;
        public Nullable<bool> required;

        // standard constructor
        public BuildReqPropertyData () {
        }
    }

    public class BuildResultsParms : IParameterWrapper {
        public String definitionUUID;
        public String engineUUID;
        public String profile;

        // standard constructor
        public BuildResultsParms () {
        }
    }

    public class BuildResultsRecordsParms : IParameterWrapper {
        public String definitionUUID;
        public String engineUUID;
        /// <summary>
        /// Unlike the single-ID holders, this one takes an array of identifiers alongside the
        /// definition and engine IDs.
        /// </summary>
        public String[] uuid;
        public String profile;
        /// <summary>
        /// Nullable&lt;int&gt;, so an unset max (null) is distinct from an explicit 0.
        /// </summary>
        public Nullable<int> max;

        // standard constructor
        public BuildResultsRecordsParms () {
        }
    }

    public class BuildResultContributionParms : IParameterWrapper {
        public String contributionsID;

        // standard constructor
        public BuildResultContributionParms () {
        }
    }

    public class BuildSnapshotParms : IParameterWrapper {
        public String snapshotItemID;

        // standard constructor
        public BuildSnapshotParms () {
        }
    }

    public class BuildRequestUUIDParms : IParameterWrapper {
        public String buildRequestUUID;

        // standard constructor
        public BuildRequestUUIDParms () {
        }
    }

    public class BuildCompileContributionParms : IParameterWrapper {
        public String buildContributionId;

        // standard constructor
        public BuildCompileContributionParms () {
        }
    }

}
