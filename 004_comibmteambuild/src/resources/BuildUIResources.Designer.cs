namespace com.ibm.team.build.resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class BuildUIResources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("com.ibm.team.build.resources.BuildUIResources", typeof(BuildUIResources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abandon Build.
        /// </summary>
        internal static string AbandonBuild {
            get { return ResourceManager.GetString("AbandonBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abandoning the build....
        /// </summary>
        internal static string AbandonBuildMsg {
            get { return ResourceManager.GetString("AbandonBuildMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Abandoning a build marks it as incomplete; the build engine is not stopped..
        /// </summary>
        internal static string AbandonBuildMsg1 {
            get { return ResourceManager.GetString("AbandonBuildMsg1", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to abandon this build?.
        /// </summary>
        internal static string AbandonBuildMsg2 {
            get { return ResourceManager.GetString("AbandonBuildMsg2", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A_bandon.
        /// </summary>
        internal static string AbandonBuild_Menu {
            get { return ResourceManager.GetString("AbandonBuild_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Associate Work Item....
        /// </summary>
        internal static string AssociateWorkItem {
            get { return ResourceManager.GetString("AssociateWorkItem", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Activities.
        /// </summary>
        internal static string ActivitiesTab {
            get { return ResourceManager.GetString("ActivitiesTab", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A build of '{0}' is already in progress..
        /// </summary>
        internal static string BUILD_ALREADY_IN_PROGRESS {
            get { return ResourceManager.GetString("BUILD_ALREADY_IN_PROGRESS", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Build Definitions.
        /// </summary>
        internal static string BuildDefinitions {
            get { return ResourceManager.GetString("BuildDefinitions", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Build Engines.
        /// </summary>
        internal static string BuildEngines {
            get { return ResourceManager.GetString("BuildEngines", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Builds.
        /// </summary>
        internal static string Builds {
            get { return ResourceManager.GetString("Builds", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Builds of {0}.
        /// </summary>
        internal static string BuildFeedTitle {
            get { return ResourceManager.GetString("BuildFeedTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to This build has not completed yet. Click here to refresh..
        /// </summary>
        internal static string BuildNotCompletedHint {
            get { return ResourceManager.GetString("BuildNotCompletedHint", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pending.
        /// </summary>
        internal static string BuildPending {
            get { return ResourceManager.GetString("BuildPending", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Build Queue.
        /// </summary>
        internal static string BuildQueue {
            get { return ResourceManager.GetString("BuildQueue", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} {1}.
        /// </summary>
        internal static string BuildResultEditorCaption {
            get { return ResourceManager.GetString("BuildResultEditorCaption", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Builds - {0}.
        /// </summary>
        internal static string BuildResultsTitle {
            get { return ResourceManager.GetString("BuildResultsTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to cancel this build?.
        /// </summary>
        internal static string CancelBuildConfirm {
            get { return ResourceManager.GetString("CancelBuildConfirm", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancelling the build....
        /// </summary>
        internal static string CancelBuildMsg {
            get { return ResourceManager.GetString("CancelBuildMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Cancel Build.
        /// </summary>
        internal static string CancelBuild_Menu {
            get { return ResourceManager.GetString("CancelBuild_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The builds cannot be compared because a build has no build workspace or snapshot..
        /// </summary>
        internal static string CannotCompareBuildsNoWorkspace {
            get { return ResourceManager.GetString("CannotCompareBuildsNoWorkspace", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A stream cannot be created from this build because it has no snapshot..
        /// </summary>
        internal static string CannotCreateNewStreamFromBuild {
            get { return ResourceManager.GetString("CannotCreateNewStreamFromBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A workspace cannot be created from this build because it has no snapshot..
        /// </summary>
        internal static string CannotCreateNewWorkspaceFromBuild {
            get { return ResourceManager.GetString("CannotCreateNewWorkspaceFromBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Duration.
        /// </summary>
        internal static string Column_Duration {
            get { return ResourceManager.GetString("Column_Duration", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Engine.
        /// </summary>
        internal static string Column_Engine {
            get { return ResourceManager.GetString("Column_Engine", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Label.
        /// </summary>
        internal static string Column_Label {
            get { return ResourceManager.GetString("Column_Label", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Requested By.
        /// </summary>
        internal static string Column_Requestor {
            get { return ResourceManager.GetString("Column_Requestor", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Started.
        /// </summary>
        internal static string Column_Started {
            get { return ResourceManager.GetString("Column_Started", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to State.
        /// </summary>
        internal static string Column_State {
            get { return ResourceManager.GetString("Column_State", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        internal static string Column_Status {
            get { return ResourceManager.GetString("Column_Status", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tags.
        /// </summary>
        internal static string Column_Tags {
            get { return ResourceManager.GetString("Column_Tags", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare Builds.
        /// </summary>
        internal static string CompareBuilds {
            get { return ResourceManager.GetString("CompareBuilds", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Co_mpare Builds.
        /// </summary>
        internal static string CompareBuilds_Menu {
            get { return ResourceManager.GetString("CompareBuilds_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare with Latest in Stream.
        /// </summary>
        internal static string CompareWithLatestInStream {
            get { return ResourceManager.GetString("CompareWithLatestInStream", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare with _Latest in Stream.
        /// </summary>
        internal static string CompareWithLatestInStream_Menu {
            get { return ResourceManager.GetString("CompareWithLatestInStream_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare with Workspace or Stream.
        /// </summary>
        internal static string CompareWithWorkspaceOrStream {
            get { return ResourceManager.GetString("CompareWithWorkspaceOrStream", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Compare with _Workspace or Stream....
        /// </summary>
        internal static string CompareWithWorkspaceOrStream_Menu {
            get { return ResourceManager.GetString("CompareWithWorkspaceOrStream_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Confirm.
        /// </summary>
        internal static string ConfirmActionTitle {
            get { return ResourceManager.GetString("ConfirmActionTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete the selected build result?.
        /// </summary>
        internal static string ConfirmDeleteBuildResult {
            get { return ResourceManager.GetString("ConfirmDeleteBuildResult", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Copy.
        /// </summary>
        internal static string Copy_Menu {
            get { return ResourceManager.GetString("Copy_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create New _Work Item....
        /// </summary>
        internal static string CreateNewWorkItem {
            get { return ResourceManager.GetString("CreateNewWorkItem", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete Build Result.
        /// </summary>
        internal static string DeleteBuildResultTitle {
            get { return ResourceManager.GetString("DeleteBuildResultTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Delete.
        /// </summary>
        internal static string DeleteBuildResult_Menu {
            get { return ResourceManager.GetString("DeleteBuildResult_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deleting the build result....
        /// </summary>
        internal static string DeletingBuildResultMsg {
            get { return ResourceManager.GetString("DeletingBuildResultMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Downloading content....
        /// </summary>
        internal static string DownloadContentProgress {
            get { return ResourceManager.GetString("DownloadContentProgress", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file could not be downloaded..
        /// </summary>
        internal static string DownloadFileError {
            get { return ResourceManager.GetString("DownloadFileError", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Download File.
        /// </summary>
        internal static string DownloadFileTitle {
            get { return ResourceManager.GetString("DownloadFileTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} MB of {1} MB downloaded.
        /// </summary>
        internal static string DownloadedBytesProgress {
            get { return ResourceManager.GetString("DownloadedBytesProgress", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No build engine is processing requests of '{0}'..
        /// </summary>
        internal static string ENGINES_NOT_PROCESSING {
            get { return ResourceManager.GetString("ENGINES_NOT_PROCESSING", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {0} ({1}).
        /// </summary>
        internal static string EngineDisplayString {
            get { return ResourceManager.GetString("EngineDisplayString", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to busy.
        /// </summary>
        internal static string EngineStatus_Busy {
            get { return ResourceManager.GetString("EngineStatus_Busy", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to idle.
        /// </summary>
        internal static string EngineStatus_Idle {
            get { return ResourceManager.GetString("EngineStatus_Idle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to inactive.
        /// </summary>
        internal static string EngineStatus_Inactive {
            get { return ResourceManager.GetString("EngineStatus_Inactive", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to not responding.
        /// </summary>
        internal static string EngineStatus_Warning {
            get { return ResourceManager.GetString("EngineStatus_Warning", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The build could not be abandoned..
        /// </summary>
        internal static string ErrorAbandonBuild {
            get { return ResourceManager.GetString("ErrorAbandonBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The build could not be cancelled..
        /// </summary>
        internal static string ErrorCancelBuild {
            get { return ResourceManager.GetString("ErrorCancelBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The builds could not be compared..
        /// </summary>
        internal static string ErrorCompareBuilds {
            get { return ResourceManager.GetString("ErrorCompareBuilds", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The stream could not be created..
        /// </summary>
        internal static string ErrorCreatingStream {
            get { return ResourceManager.GetString("ErrorCreatingStream", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The workspace could not be created..
        /// </summary>
        internal static string ErrorCreatingWorkspace {
            get { return ResourceManager.GetString("ErrorCreatingWorkspace", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The build result could not be deleted..
        /// </summary>
        internal static string ErrorDeletingBuildResult {
            get { return ResourceManager.GetString("ErrorDeletingBuildResult", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The snapshot could not be opened..
        /// </summary>
        internal static string ErrorOpeningSnapshot {
            get { return ResourceManager.GetString("ErrorOpeningSnapshot", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The workspace could not be opened..
        /// </summary>
        internal static string ErrorOpeningWorkspace {
            get { return ResourceManager.GetString("ErrorOpeningWorkspace", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The build could not be requested..
        /// </summary>
        internal static string ErrorRequestingBuild {
            get { return ResourceManager.GetString("ErrorRequestingBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The changes of the build could not be shown..
        /// </summary>
        internal static string ErrorShowingChanges {
            get { return ResourceManager.GetString("ErrorShowingChanges", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The build result could not be tagged..
        /// </summary>
        internal static string ErrorTaggingBuildResult {
            get { return ResourceManager.GetString("ErrorTaggingBuildResult", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetching activities....
        /// </summary>
        internal static string FetchingActivities {
            get { return ResourceManager.GetString("FetchingActivities", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetching build data....
        /// </summary>
        internal static string FetchingBuildData {
            get { return ResourceManager.GetString("FetchingBuildData", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The build data could not be fetched..
        /// </summary>
        internal static string FetchingBuildDataError {
            get { return ResourceManager.GetString("FetchingBuildDataError", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetching the build definition....
        /// </summary>
        internal static string FetchingBuildDef {
            get { return ResourceManager.GetString("FetchingBuildDef", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetching logs....
        /// </summary>
        internal static string FetchingLogs {
            get { return ResourceManager.GetString("FetchingLogs", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetching tests....
        /// </summary>
        internal static string FetchingTests {
            get { return ResourceManager.GetString("FetchingTests", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fetching work items....
        /// </summary>
        internal static string FetchingWorkItems {
            get { return ResourceManager.GetString("FetchingWorkItems", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to File Name.
        /// </summary>
        internal static string FileName {
            get { return ResourceManager.GetString("FileName", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter the name of the file to save:.
        /// </summary>
        internal static string FileNameForSave {
            get { return ResourceManager.GetString("FileNameForSave", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file already exists. Do you want to replace it?.
        /// </summary>
        internal static string FileSaveWarning {
            get { return ResourceManager.GetString("FileSaveWarning", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save File.
        /// </summary>
        internal static string FileSaveWarningTitle {
            get { return ResourceManager.GetString("FileSaveWarningTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logs.
        /// </summary>
        internal static string LogsTab {
            get { return ResourceManager.GetString("LogsTab", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No build engine of '{0}' accepts build requests..
        /// </summary>
        internal static string NO_ENGINES_SUPPORT_REQUESTS {
            get { return ResourceManager.GetString("NO_ENGINES_SUPPORT_REQUESTS", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to No build engine supports the build definition '{0}'..
        /// </summary>
        internal static string NO_SUPPORTING_ENGINES {
            get { return ResourceManager.GetString("NO_SUPPORTING_ENGINES", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to New Stream from Build.
        /// </summary>
        internal static string NewStreamFromBuild {
            get { return ResourceManager.GetString("NewStreamFromBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to New _Stream....
        /// </summary>
        internal static string NewStreamFromBuild_Menu {
            get { return ResourceManager.GetString("NewStreamFromBuild_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to New Workspace from Build.
        /// </summary>
        internal static string NewWorksapceFromBuild {
            get { return ResourceManager.GetString("NewWorksapceFromBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to New _Workspace....
        /// </summary>
        internal static string NewWorksapceFromBuild_Menu {
            get { return ResourceManager.GetString("NewWorksapceFromBuild_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The build definition '{0}' has no build results..
        /// </summary>
        internal static string NoBuildResults {
            get { return ResourceManager.GetString("NoBuildResults", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to This build has no snapshot..
        /// </summary>
        internal static string NoSnapshotAttached {
            get { return ResourceManager.GetString("NoSnapshotAttached", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to This build has no build workspace..
        /// </summary>
        internal static string NoWorksapceAttached {
            get { return ResourceManager.GetString("NoWorksapceAttached", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open Snapshot.
        /// </summary>
        internal static string OpenBuildSnapshot {
            get { return ResourceManager.GetString("OpenBuildSnapshot", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open S_napshot.
        /// </summary>
        internal static string OpenBuildSnapshot_Menu {
            get { return ResourceManager.GetString("OpenBuildSnapshot_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file could not be opened for saving..
        /// </summary>
        internal static string OpenFileForSaveError {
            get { return ResourceManager.GetString("OpenFileForSaveError", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open _Latest Build Details.
        /// </summary>
        internal static string OpenLatestBuildDetails_Menu {
            get { return ResourceManager.GetString("OpenLatestBuildDetails_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open Build Workspace.
        /// </summary>
        internal static string OpenRepoWorkspace {
            get { return ResourceManager.GetString("OpenRepoWorkspace", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open Build _Workspace.
        /// </summary>
        internal static string OpenRepoWorkspace_Menu {
            get { return ResourceManager.GetString("OpenRepoWorkspace_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A request to build '{0}' is already in the queue..
        /// </summary>
        internal static string REQUEST_ALREADY_IN_QUEUE {
            get { return ResourceManager.GetString("REQUEST_ALREADY_IN_QUEUE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Refresh.
        /// </summary>
        internal static string Refresh_Menu {
            get { return ResourceManager.GetString("Refresh_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request Build.
        /// </summary>
        internal static string RequestBuild {
            get { return ResourceManager.GetString("RequestBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do you want to request the build anyway?.
        /// </summary>
        internal static string RequestBuildAnyway {
            get { return ResourceManager.GetString("RequestBuildAnyway", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Request Build.
        /// </summary>
        internal static string RequestBuildTitle {
            get { return ResourceManager.GetString("RequestBuildTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Request Build....
        /// </summary>
        internal static string RequestBuild_Menu {
            get { return ResourceManager.GetString("RequestBuild_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file could not be saved..
        /// </summary>
        internal static string SaveFileError {
            get { return ResourceManager.GetString("SaveFileError", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search for _Tagged Builds....
        /// </summary>
        internal static string SearchForTaggedBuilds_Menu {
            get { return ResourceManager.GetString("SearchForTaggedBuilds_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter the tag of the builds to find:.
        /// </summary>
        internal static string SearchForTaggedBuilds_Message {
            get { return ResourceManager.GetString("SearchForTaggedBuilds_Message", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search for Tagged Builds.
        /// </summary>
        internal static string SearchForTaggedBuilds_Title {
            get { return ResourceManager.GetString("SearchForTaggedBuilds_Title", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select the folder to save {0} in..
        /// </summary>
        internal static string SelectFoldertoSave {
            get { return ResourceManager.GetString("SelectFoldertoSave", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show _Build Results.
        /// </summary>
        internal static string ShowBuildResults_Menu {
            get { return ResourceManager.GetString("ShowBuildResults_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show Changes.
        /// </summary>
        internal static string ShowChangesForBuild {
            get { return ResourceManager.GetString("ShowChangesForBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show _Changes.
        /// </summary>
        internal static string ShowChangesForBuild_Menu {
            get { return ResourceManager.GetString("ShowChangesForBuild_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Subscribe to Build Feed.
        /// </summary>
        internal static string SubscribeToBuildFeed_Menu {
            get { return ResourceManager.GetString("SubscribeToBuildFeed_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tag Build Result.
        /// </summary>
        internal static string TagBuildResultMsg {
            get { return ResourceManager.GetString("TagBuildResultMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to _Tag....
        /// </summary>
        internal static string TagBuildResult_Menu {
            get { return ResourceManager.GetString("TagBuildResult_Menu", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Builds - {0} tagged '{1}'.
        /// </summary>
        internal static string TaggedBuildResultsTitle {
            get { return ResourceManager.GetString("TaggedBuildResultsTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tagging the build result....
        /// </summary>
        internal static string TaggingBuild {
            get { return ResourceManager.GetString("TaggingBuild", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Test failure: {0}.
        /// </summary>
        internal static string TestWorkItemSummary {
            get { return ResourceManager.GetString("TestWorkItemSummary", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tests.
        /// </summary>
        internal static string TestsTab {
            get { return ResourceManager.GetString("TestsTab", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Builds.
        /// </summary>
        internal static string ToolWindowTitle {
            get { return ResourceManager.GetString("ToolWindowTitle", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Work Items.
        /// </summary>
        internal static string WorkItemsContribName {
            get { return ResourceManager.GetString("WorkItemsContribName", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Work Items Included in the Build.
        /// </summary>
        internal static string WorkItemsIncluded {
            get { return ResourceManager.GetString("WorkItemsIncluded", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Work Items Reported against the Build.
        /// </summary>
        internal static string WorkItemsReported {
            get { return ResourceManager.GetString("WorkItemsReported", resourceCulture); }
        }
    }
}
