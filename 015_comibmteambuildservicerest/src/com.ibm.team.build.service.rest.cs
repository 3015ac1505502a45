/*
 * Declares the client-side contracts of the build REST services as bodiless interfaces. Every
 * method except getcontent carries a RestServiceName attribute with a resource path and, on some
 * methods, a second name string. Every interface except IBuildContentRestService extends
 * ITeamModelledRestService. Each method that returns an *Array type also carries a CustomEnvelope
 * attribute. Its two string fragments together form a JSON object that names a repository type and
 * leaves one property open for the array. Parameters are plain strings and flags or the parameter
 * holder classes declared in the same namespace.
 */
using System;

using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common.transport;
using com.ibm.team.scm;
using com.ibm.team.build.rest;

namespace com.ibm.team.build.service.rest {
	/// <summary>
	/// Takes its input as a single string and returns raw bytes. It has no routing attribute and
	/// does not extend ITeamModelledRestService.
	/// </summary>
	public interface IBuildContentRestService {
		byte[] getcontent(String parms);
	}

	public interface IBuildRequestCheckService : ITeamModelledRestService {
	    /// <summary>
	    /// Pairs the path "resource/virtual/build/definition" with the name "requestcheck".
	    /// getDefiniton uses the same path with no second argument.
	    /// </summary>
	    [RestServiceName("resource/virtual/build/definition", "requestcheck")]
	    BuildRequestCheckingResultDTO getRequestCheck(String resultUUID);
	}

    public interface IBuildResultContributionService : ITeamModelledRestService {
        /// <summary>
        /// getContributions and getComponents both take one contributionUUID string. They differ in
        /// path, in envelope type name and in the open property ("contributions" versus
        /// "components").
        /// </summary>
        [RestServiceName("resource/virtual/build/compile", "contributions")]
        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.BuildCompileContributionDTOArray\",\"contributions\":", "}")]
        BuildCompileContributionDTOArray getContributions(String contributionUUID);

        /// <summary>
        /// The attributes appear in the opposite order from getContributions, which C# does not
        /// treat as significant.
        /// </summary>
        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.BuildTestComponentDTOArray\",\"components\":", "}")]
        [RestServiceName("resource/virtual/build/junit", "components")]
        BuildTestComponentDTOArray getComponents(String contributionUUID);
    }

    public interface IBuildResultDeleteService : ITeamModelledRestService {
        /// <summary>
        /// Shares the bare result path with putBuildTag; only the method name and the parameters
        /// tell the two apart.
        /// </summary>
        [RestServiceName("resource/virtual/build/result")]
        void deleteBuildResult(String resultUUID);
    }

    public interface IBuildResultPutService : ITeamModelledRestService {
        /// <summary>
        /// putBuildResult adds the name "buildstate" to the result path, while putBuildTag uses the
        /// bare path and takes tags with a deleteAllowed flag.
        /// </summary>
        [RestServiceName("resource/virtual/build/result", "buildstate")]
        void putBuildResult(String resultUUID, String buildState);

        [RestServiceName("resource/virtual/build/result")]
        void putBuildTag(String resultUUID, String tags, bool deleteAllowed);
    }

    public interface IBuildSystemRestService : ITeamModelledRestService {
        /// <summary>
        /// Every method of this interface uses the same path "resource/virtual/build" with no
        /// second name, so they differ only by method name and parameter type.
        /// </summary>
        [RestServiceName("resource/virtual/build")]
        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.BuildDefinitionArray\",\"buildDefinitions\":", "}")]
        BuildDefinitionArray getdefinitions();

        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.rest.BuildDefinitionStatusRecordDTOArray\",\"statusRecords\":", "}")]
        [RestServiceName("resource/virtual/build")]
        BuildDefinitionStatusRecordDTOArray getdefinitionstatusrecords(BuildDefinitionStatusRecordParm parm);
        
        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.BuildEngineArray\",\"buildEngines\":", "}")]
        [RestServiceName("resource/virtual/build")]
        BuildEngineArray getengines();

        [RestServiceName("resource/virtual/build")]
        BuildEngineStatusRecordsDTO getenginestatusrecords(BuildEngineStatusRecordsParm parm);

        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.BuildResultArray\",\"buildResults\":", "}")]
        [RestServiceName("resource/virtual/build")]
        BuildResultArray getresults(BuildResultsParms parms);

        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.rest.BuildResultRecordDTOArray\",\"resultRecords\":", "}")]
        [RestServiceName("resource/virtual/build")]
        BuildResultRecordDTOArray getresultrecords(BuildResultsRecordsParms parms);

        /// <summary>
        /// The two getqueue overloads share a path, an envelope and a return type. The compiler
        /// picks one by argument type: BuildQueueParm carries a project area ID, and
        /// BuildActivityParm carries an engine ID.
        /// </summary>
        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.rest.BuildResultRecordDTOArray\",\"resultRecords\":", "}")]
        [RestServiceName("resource/virtual/build")]
        BuildResultRecordDTOArray getqueue(BuildQueueParm parms);

        [CustomEnvelope("{\"com.ibm.team.repository.typeName\":\"com.ibm.team.build.rest.BuildResultRecordDTOArray\",\"resultRecords\":", "}")]
        [RestServiceName("resource/virtual/build")]
        BuildResultRecordDTOArray getqueue(BuildActivityParm parms);

        /// <summary>
        /// Returns nothing. The request body travels as BuildRequestParms wrapping a
        /// BuildRequestData.
        /// </summary>
        [RestServiceName("resource/virtual/build")]
        void postrequests(BuildRequestParms parms);
    }

    public interface IBuildSystemUrlService : ITeamModelledRestService {
        /// <summary>
        /// Most paths in this interface are "resource/itemOid/" followed by a qualified item type
        /// name, each paired with a single-ID holder. getBuildResultPresentation and getDefiniton
        /// use virtual build paths instead.
        /// </summary>
        [RestServiceName("resource/itemOid/com.ibm.team.build.BuildResultContributions")]
        BuildResultContributions getBuildResultContributions(BuildResultContributionParms parms);

        [RestServiceName("resource/itemOid/com.ibm.team.build.BuildActivities")]
        BuildActivities getBuildActivities(BuildResultActivitiesParams parms);

        [RestServiceName("resource/virtual/build/resultpresentation")]
        BuildResultPresentationDTO getBuildResultPresentation(BuildResultPresentationParms resultUUID);

        [RestServiceName("resource/itemOid/com.ibm.team.build.JUnitTestSuiteContribution")]
        JUnitTestSuiteContribution getJUnitTestSuiteContribution(BuildResultJUnitContributionParams parms);

        [RestServiceName("resource/itemOid/com.ibm.team.build.JUnitTestClass")]
        JUnitTestClass getJUnitTestClass(BuildResultJUnitTestClassParams parms);

        [RestServiceName("resource/itemOid/com.ibm.team.build.CompileContribution")]
        CompileContribution getCompileContribution(BuildResultCompileContributionParams parms);

        [RestServiceName("resource/itemOid/com.ibm.team.build.CompilePackage")]
        CompilePackage getCompilePackage(BuildResultCompilePackageParams parms);

        [RestServiceName("resource/itemOid/com.ibm.team.build.BuildRequest")]
        BuildRequest getBuildRequest(BuildRequestUUIDParms parms);

        /// <summary>
        /// The path names the item type com.ibm.team.scm.BaselineSet rather than a build type, and
        /// BuildSnapshotParms supplies its ID.
        /// </summary>
        [RestServiceName("resource/itemOid/com.ibm.team.scm.BaselineSet")]
        BaselineSet getBuildSnapshot(BuildSnapshotParms parms);

        [RestServiceName("resource/virtual/build/definition")]
        BuildDefinition getDefiniton(BuildDefintionParms defintionUUID);
    }
}
