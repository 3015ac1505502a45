/*
 * Gives public, read-only access to strings held by the BuildUIResources class. Each property is a
 * one-line getter that forwards to the resource member of the same name. There is no caching,
 * conversion or fallback, so every read returns whatever BuildUIResources yields at that moment.
 * No setters exist, so callers can only read text, never replace it here. Exposing one more string
 * takes one more getter of the same shape. If a resource is renamed or removed, the matching
 * getter here no longer compiles, and the callers are not where the error shows.
 */
namespace com.ibm.team.build.ui
{
    /// <summary>
    /// The build UI's strings that the other build parts (the SCM build actions) show; the
    /// resource class itself is internal.
    /// </summary>
    public static class BuildUIResourceUtil
    {
        /// <summary>
        /// Names that share a stem are separate entries. AbandonBuild, AbandonBuildMsg,
        /// AbandonBuildMsg1, AbandonBuildMsg2 and AbandonBuild_Menu each read a different resource,
        /// so editing one string changes only the property of that exact name.
        /// </summary>
        public static string AbandonBuild { get { return resources.BuildUIResources.AbandonBuild; } }

        public static string AbandonBuildMsg { get { return resources.BuildUIResources.AbandonBuildMsg; } }

        public static string AbandonBuildMsg1 { get { return resources.BuildUIResources.AbandonBuildMsg1; } }

        /// <summary>
        /// The members are in ordinal name order. That is why AbandonBuild_Menu comes after
        /// AbandonBuildMsg2: 'M' sorts before '_'. For the same reason, upper-case names such as
        /// BUILD_ALREADY_IN_PROGRESS sit among the mixed-case ones by their first differing
        /// character.
        /// </summary>
        public static string AbandonBuildMsg2 { get { return resources.BuildUIResources.AbandonBuildMsg2; } }

        public static string AbandonBuild_Menu { get { return resources.BuildUIResources.AbandonBuild_Menu; } }

        /// <summary>
        /// The upper-case names forward exactly like the rest; the case of each property is simply
        /// the case of the resource member it reads.
        /// </summary>
        public static string BUILD_ALREADY_IN_PROGRESS { get { return resources.BuildUIResources.BUILD_ALREADY_IN_PROGRESS; } }

        public static string CancelBuildConfirm { get { return resources.BuildUIResources.CancelBuildConfirm; } }

        public static string CancelBuildMsg { get { return resources.BuildUIResources.CancelBuildMsg; } }

        public static string CancelBuild_Menu { get { return resources.BuildUIResources.CancelBuild_Menu; } }

        public static string CannotCompareBuildsNoWorkspace { get { return resources.BuildUIResources.CannotCompareBuildsNoWorkspace; } }

        public static string CannotCreateNewStreamFromBuild { get { return resources.BuildUIResources.CannotCreateNewStreamFromBuild; } }

        public static string CannotCreateNewWorkspaceFromBuild { get { return resources.BuildUIResources.CannotCreateNewWorkspaceFromBuild; } }

        public static string CompareBuilds { get { return resources.BuildUIResources.CompareBuilds; } }

        public static string CompareBuilds_Menu { get { return resources.BuildUIResources.CompareBuilds_Menu; } }

        public static string CompareWithLatestInStream { get { return resources.BuildUIResources.CompareWithLatestInStream; } }

        public static string CompareWithLatestInStream_Menu { get { return resources.BuildUIResources.CompareWithLatestInStream_Menu; } }

        public static string CompareWithWorkspaceOrStream { get { return resources.BuildUIResources.CompareWithWorkspaceOrStream; } }

        public static string CompareWithWorkspaceOrStream_Menu { get { return resources.BuildUIResources.CompareWithWorkspaceOrStream_Menu; } }

        /// <summary>
        /// The confirm, delete and error entries below follow the same rule. Each property returns
        /// only its own resource string, and nothing here joins two strings or fills in arguments.
        /// </summary>
        public static string ConfirmActionTitle { get { return resources.BuildUIResources.ConfirmActionTitle; } }

        public static string ConfirmDeleteBuildResult { get { return resources.BuildUIResources.ConfirmDeleteBuildResult; } }

        public static string DeleteBuildResultTitle { get { return resources.BuildUIResources.DeleteBuildResultTitle; } }

        public static string DeleteBuildResult_Menu { get { return resources.BuildUIResources.DeleteBuildResult_Menu; } }

        public static string DeletingBuildResultMsg { get { return resources.BuildUIResources.DeletingBuildResultMsg; } }

        public static string ENGINES_NOT_PROCESSING { get { return resources.BuildUIResources.ENGINES_NOT_PROCESSING; } }

        public static string ErrorAbandonBuild { get { return resources.BuildUIResources.ErrorAbandonBuild; } }

        public static string ErrorCancelBuild { get { return resources.BuildUIResources.ErrorCancelBuild; } }

        public static string ErrorCompareBuilds { get { return resources.BuildUIResources.ErrorCompareBuilds; } }

        public static string ErrorCreatingStream { get { return resources.BuildUIResources.ErrorCreatingStream; } }

        public static string ErrorCreatingWorkspace { get { return resources.BuildUIResources.ErrorCreatingWorkspace; } }

        public static string ErrorDeletingBuildResult { get { return resources.BuildUIResources.ErrorDeletingBuildResult; } }

        public static string ErrorOpeningSnapshot { get { return resources.BuildUIResources.ErrorOpeningSnapshot; } }

        public static string ErrorOpeningWorkspace { get { return resources.BuildUIResources.ErrorOpeningWorkspace; } }

        public static string ErrorRequestingBuild { get { return resources.BuildUIResources.ErrorRequestingBuild; } }

        public static string ErrorShowingChanges { get { return resources.BuildUIResources.ErrorShowingChanges; } }

        public static string ErrorTaggingBuildResult { get { return resources.BuildUIResources.ErrorTaggingBuildResult; } }

        /// <summary>
        /// FetchingBuildData is the same resource that BuildResultsListView and the team artifacts
        /// contribution pass to their progress displays. Code that reads it through this property
        /// gets the text those views show.
        /// </summary>
        public static string FetchingBuildData { get { return resources.BuildUIResources.FetchingBuildData; } }

        public static string FetchingBuildDef { get { return resources.BuildUIResources.FetchingBuildDef; } }

        /// <summary>
        /// In ordinal order NO_ENGINES_SUPPORT_REQUESTS and NO_SUPPORTING_ENGINES come before
        /// NewStreamFromBuild, because 'O' sorts before 'e'.
        /// </summary>
        public static string NO_ENGINES_SUPPORT_REQUESTS { get { return resources.BuildUIResources.NO_ENGINES_SUPPORT_REQUESTS; } }

        public static string NO_SUPPORTING_ENGINES { get { return resources.BuildUIResources.NO_SUPPORTING_ENGINES; } }

        public static string NewStreamFromBuild { get { return resources.BuildUIResources.NewStreamFromBuild; } }

        public static string NewStreamFromBuild_Menu { get { return resources.BuildUIResources.NewStreamFromBuild_Menu; } }

        public static string NewWorksapceFromBuild { get { return resources.BuildUIResources.NewWorksapceFromBuild; } }

        public static string NewWorksapceFromBuild_Menu { get { return resources.BuildUIResources.NewWorksapceFromBuild_Menu; } }

        public static string NoSnapshotAttached { get { return resources.BuildUIResources.NoSnapshotAttached; } }

        public static string NoWorksapceAttached { get { return resources.BuildUIResources.NoWorksapceAttached; } }

        public static string OpenBuildSnapshot { get { return resources.BuildUIResources.OpenBuildSnapshot; } }

        public static string OpenBuildSnapshot_Menu { get { return resources.BuildUIResources.OpenBuildSnapshot_Menu; } }

        public static string OpenRepoWorkspace { get { return resources.BuildUIResources.OpenRepoWorkspace; } }

        public static string OpenRepoWorkspace_Menu { get { return resources.BuildUIResources.OpenRepoWorkspace_Menu; } }

        /// <summary>
        /// REQUEST_ALREADY_IN_QUEUE comes before RequestBuild because 'E' sorts before 'e' in
        /// ordinal order. RequestBuildTitle comes before RequestBuild_Menu because 'T' sorts before
        /// '_'.
        /// </summary>
        public static string REQUEST_ALREADY_IN_QUEUE { get { return resources.BuildUIResources.REQUEST_ALREADY_IN_QUEUE; } }

        public static string RequestBuild { get { return resources.BuildUIResources.RequestBuild; } }

        public static string RequestBuildTitle { get { return resources.BuildUIResources.RequestBuildTitle; } }

        public static string RequestBuild_Menu { get { return resources.BuildUIResources.RequestBuild_Menu; } }

        public static string ShowChangesForBuild { get { return resources.BuildUIResources.ShowChangesForBuild; } }

        public static string ShowChangesForBuild_Menu { get { return resources.BuildUIResources.ShowChangesForBuild_Menu; } }

        public static string TagBuildResultMsg { get { return resources.BuildUIResources.TagBuildResultMsg; } }

        public static string TagBuildResult_Menu { get { return resources.BuildUIResources.TagBuildResult_Menu; } }

        /// <summary>
        /// TaggingBuild comes last because "TagB" sorts before "Tagg". A new entry keeps the
        /// ordinal order only if it is placed where that comparison puts it.
        /// </summary>
        public static string TaggingBuild { get { return resources.BuildUIResources.TaggingBuild; } }
    }
}
