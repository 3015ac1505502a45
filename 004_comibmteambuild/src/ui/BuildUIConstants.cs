namespace com.ibm.team.build.ui
{
    /// <summary>
    /// Constants of the build UI that the parts above it use.
    /// </summary>
    public static class BuildUIConstants
    {
        /// <summary>
        /// The web client page of a snapshot: {0} the repository URL without its trailing slash,
        /// {1} the name of the project area, escaped, {2} the snapshot's item id (in the form of
        /// the change set pages' "#action=" links).
        /// </summary>
        public const string BUILD_SNAPSHOT_WEB_URI = "{0}/web/projects/{1}#action=com.ibm.team.scm.viewSnapshot&id={2}";
    }
}
