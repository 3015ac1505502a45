/*
 * These are data contracts that are serialized for the build services, with each DataMember Name
 * giving the member's wire name. Build items derive from BuildItemHandle, so each one carries the
 * inherited itemId. Large texts such as logs, errors and warnings come as BuildContent references
 * instead of inline strings. The two handle interfaces let JUnitTestClass and CompilePackage be
 * passed where only an id is needed.
 */
using System;
using System.Runtime.Serialization;
using com.ibm.team.repository.dtos;
using com.ibm.team.build.common.model;

// The build items that IBuildSystemRestService and IBuildSystemUrlService return (the server names
// them com.ibm.team.build.X). A reference to an item comes as an object with its itemId.
namespace com.ibm.team.build
{
    /// <summary>
    /// A reference to a build item; each build item derives from it.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildItemHandle : Value
    {
        /// <summary>
        /// Every derived item inherits this member, so a bare handle and a full item both read the
        /// same itemId key.
        /// </summary>
        [DataMember(Name = "itemId")]
        public String ItemId { get; set; }
    }

    /// <summary>
    /// CompilePackage and JUnitTestClass satisfy this interface and the one below implicitly,
    /// through the public ItemId getter inherited from BuildItemHandle.
    /// </summary>
    public interface ICompilePackageHandle
    {
        String ItemId { get; }
    }

    public interface IJUnitTestClassHandle
    {
        String ItemId { get; }
    }

    /// <summary>
    /// Stored content (a log, an error or a warning text) that the content service downloads by its id.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildContent : Value
    {
        [DataMember(Name = "contentId")]
        public String ContentId { get; set; }

        /// <summary>
        /// This is a long, so lengths above Int32.MaxValue fit.
        /// </summary>
        [DataMember(Name = "contentLength")]
        public long ContentLength { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildProperty : Value
    {
        [DataMember(Name = "name")]
        public String Name { get; set; }

        [DataMember(Name = "value")]
        public String Value { get; set; }

        [DataMember(Name = "description")]
        public String Description { get; set; }

        [DataMember(Name = "kind")]
        public String Kind { get; set; }

        /// <summary>
        /// The bool members read as false whenever they are left unset.
        /// </summary>
        [DataMember(Name = "genericEditAllowed")]
        public bool GenericEditAllowed { get; set; }

        [DataMember(Name = "required")]
        public bool Required { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildConfigurationElement : Value
    {
        [DataMember(Name = "elementId")]
        public String ElementId { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildDefinition : BuildItemHandle
    {
        /// <summary>
        /// Id is the definition's own text id, a separate member from the inherited itemId.
        /// </summary>
        [DataMember(Name = "id")]
        public String Id { get; set; }

        /// <summary>
        /// Item id of the project or team area that owns the definition.
        /// </summary>
        [DataMember(Name = "contextId")]
        public String ContextId { get; set; }

        /// <summary>
        /// These are the definition's own properties. The properties a request used are read
        /// through BuildRequest.BuildDefinitionInstance instead.
        /// </summary>
        [DataMember(Name = "properties")]
        public BuildProperty[] Properties { get; set; }

        [DataMember(Name = "configurationElements")]
        public BuildConfigurationElement[] ConfigurationElements { get; set; }
    }

    /// <summary>
    /// The copy of a definition's properties that a build request was made with.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildDefinitionInstance : BuildItemHandle
    {
        [DataMember(Name = "properties")]
        public BuildProperty[] Properties { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildRequest : BuildItemHandle
    {
        /// <summary>
        /// A request reaches its properties through this instance rather than through the
        /// definition.
        /// </summary>
        [DataMember(Name = "buildDefinitionInstance")]
        public BuildDefinitionInstance BuildDefinitionInstance { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildEngine : BuildItemHandle
    {
        [DataMember(Name = "id")]
        public String Id { get; set; }

        /// <summary>
        /// As in BuildDefinition, contextId is a plain id string, not a nested handle.
        /// </summary>
        [DataMember(Name = "contextId")]
        public String ContextId { get; set; }

        [DataMember(Name = "active")]
        public bool Active { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildResult : BuildItemHandle
    {
        [DataMember(Name = "label")]
        public String Label { get; set; }

        /// <summary>
        /// NOT_STARTED, IN_PROGRESS, COMPLETED, INCOMPLETE or CANCELED.
        /// </summary>
        [DataMember(Name = "buildState")]
        public String BuildState { get; set; }

        /// <summary>
        /// OK, WARNING or ERROR.
        /// </summary>
        [DataMember(Name = "buildStatus")]
        public String BuildStatus { get; set; }

        /// <summary>
        /// All tags come in one string, not as an array.
        /// </summary>
        [DataMember(Name = "tags")]
        public String Tags { get; set; }

        /// <summary>
        /// Milliseconds since 1970.
        /// </summary>
        [DataMember(Name = "buildStartTime")]
        public long BuildStartTime { get; set; }

        /// <summary>
        /// Milliseconds.
        /// </summary>
        [DataMember(Name = "buildTimeTaken")]
        public long BuildTimeTaken { get; set; }

        [DataMember(Name = "personalBuild")]
        public bool PersonalBuild { get; set; }

        [DataMember(Name = "deleteAllowed")]
        public bool DeleteAllowed { get; set; }

        /// <summary>
        /// Both members are typed as bare handles, so only their itemId is read into them. The
        /// BuildActivities class below is a separate object.
        /// </summary>
        [DataMember(Name = "buildResultContributions")]
        public BuildItemHandle BuildResultContributions { get; set; }

        [DataMember(Name = "buildActivities")]
        public BuildItemHandle BuildActivities { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class ContributionProperty : Value
    {
        /// <summary>
        /// This carries only a name and value, unlike BuildProperty.
        /// </summary>
        [DataMember(Name = "name")]
        public String Name { get; set; }

        [DataMember(Name = "value")]
        public String Value { get; set; }
    }

    /// <summary>
    /// One contribution of a build result (a log, a download, a link, a snapshot, work items ...),
    /// told apart by ExtendedContributionTypeId.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildResultContribution : BuildItemHandle
    {
        [DataMember(Name = "label")]
        public String Label { get; set; }

        [DataMember(Name = "componentName")]
        public String ComponentName { get; set; }

        [DataMember(Name = "extendedContributionTypeId")]
        public String ExtendedContributionTypeId { get; set; }

        /// <summary>
        /// ExtendedContribution refers to a build item by handle, while ExtendedContributionData
        /// refers to stored content by its content id.
        /// </summary>
        [DataMember(Name = "extendedContribution")]
        public BuildItemHandle ExtendedContribution { get; set; }

        [DataMember(Name = "extendedContributionData")]
        public BuildContent ExtendedContributionData { get; set; }

        [DataMember(Name = "extendedContributionProperties")]
        public ContributionProperty[] ExtendedContributionProperties { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildActivity : Value
    {
        /// <summary>
        /// Activities derive from Value, not BuildItemHandle, so they are identified by uniqueId
        /// and have no itemId.
        /// </summary>
        [DataMember(Name = "uniqueId")]
        public String UniqueId { get; set; }

        [DataMember(Name = "label")]
        public String Label { get; set; }

        [DataMember(Name = "startTime")]
        public long StartTime { get; set; }

        [DataMember(Name = "timeTaken")]
        public long TimeTaken { get; set; }

        /// <summary>
        /// Child activities are listed as BuildActivityId values, not as nested BuildActivity
        /// objects.
        /// </summary>
        [DataMember(Name = "childActivityIds")]
        public BuildActivityId[] ChildActivityIds { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildActivities : BuildItemHandle
    {
        [DataMember(Name = "activities")]
        public BuildActivity[] Activities { get; set; }
    }

    /// <summary>
    /// Failure and Error are flags. The text behind them is not inline but in the FailureData and
    /// ErrorData content references.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build")]
    public class JUnitTestCase : Value
    {
        [DataMember(Name = "name")]
        public String Name { get; set; }

        [DataMember(Name = "className")]
        public String ClassName { get; set; }

        [DataMember(Name = "failure")]
        public bool Failure { get; set; }

        [DataMember(Name = "error")]
        public bool Error { get; set; }

        [DataMember(Name = "failureData")]
        public BuildContent FailureData { get; set; }

        [DataMember(Name = "errorData")]
        public BuildContent ErrorData { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class JUnitTestClass : BuildItemHandle, IJUnitTestClassHandle
    {
        [DataMember(Name = "className")]
        public String ClassName { get; set; }

        /// <summary>
        /// The counts are sent alongside TestCases, so they can be read without walking the cases.
        /// </summary>
        [DataMember(Name = "testCount")]
        public int TestCount { get; set; }

        [DataMember(Name = "failureCount")]
        public int FailureCount { get; set; }

        [DataMember(Name = "errorCount")]
        public int ErrorCount { get; set; }

        [DataMember(Name = "testCases")]
        public JUnitTestCase[] TestCases { get; set; }
    }

    /// <summary>
    /// The suite holds test classes and each class holds test cases, which makes a three-level
    /// tree.
    /// </summary>
    [DataContract(Namespace = "com.ibm.team.build")]
    public class JUnitTestSuiteContribution : BuildItemHandle
    {
        [DataMember(Name = "testSuiteClassName")]
        public String TestSuiteClassName { get; set; }

        [DataMember(Name = "testCount")]
        public int TestCount { get; set; }

        [DataMember(Name = "failureCount")]
        public int FailureCount { get; set; }

        [DataMember(Name = "errorCount")]
        public int ErrorCount { get; set; }

        [DataMember(Name = "testClasses")]
        public JUnitTestClass[] TestClasses { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class CompilePackage : BuildItemHandle, ICompilePackageHandle
    {
        [DataMember(Name = "packageName")]
        public String PackageName { get; set; }

        [DataMember(Name = "errorCount")]
        public int ErrorCount { get; set; }

        [DataMember(Name = "warningCount")]
        public int WarningCount { get; set; }

        [DataMember(Name = "compileSources")]
        public CompileSource[] CompileSources { get; set; }

        /// <summary>
        /// A package may hold further packages to any depth, so a full walk must recurse through
        /// SubCompilePackages.
        /// </summary>
        [DataMember(Name = "subCompilePackages")]
        public CompilePackage[] SubCompilePackages { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class CompileContribution : BuildItemHandle
    {
        [DataMember(Name = "compilePackages")]
        public CompilePackage[] CompilePackages { get; set; }

        /// <summary>
        /// Compiler errors and warnings arrive as content references, separately from each
        /// package's counts.
        /// </summary>
        [DataMember(Name = "errors")]
        public BuildContent Errors { get; set; }

        [DataMember(Name = "warnings")]
        public BuildContent Warnings { get; set; }
    }

    // The answers of the methods with a CustomEnvelope: the envelope names the array's member.

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildDefinitionArray : Value
    {
        /// <summary>
        /// Each array class wraps its list in the named member that the service's envelope uses.
        /// </summary>
        [DataMember(Name = "buildDefinitions")]
        public BuildDefinition[] BuildDefinitions { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildEngineArray : Value
    {
        [DataMember(Name = "buildEngines")]
        public BuildEngine[] BuildEngines { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildResultArray : Value
    {
        [DataMember(Name = "buildResults")]
        public BuildResult[] BuildResults { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildCompileContributionDTOArray : Value
    {
        /// <summary>
        /// This class and the next hold DTOs from the com.ibm.team.build.rest namespace, written
        /// fully qualified, not types from this file.
        /// </summary>
        [DataMember(Name = "contributions")]
        public com.ibm.team.build.rest.CompileContributionDTO[] Contributions { get; set; }
    }

    [DataContract(Namespace = "com.ibm.team.build")]
    public class BuildTestComponentDTOArray : Value
    {
        [DataMember(Name = "components")]
        public com.ibm.team.build.rest.JUnitComponentDTO[] Components { get; set; }
    }
}
