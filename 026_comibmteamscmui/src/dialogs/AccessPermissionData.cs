namespace com.ibm.team.scm.ui.dialogs
{
    /// <summary>
    /// Who may read files and folders: everybody (public), one user (private), or the members
    /// of a project or team area. The scope names are the item types of the read context that
    /// the server reports.
    /// </summary>
    public class AccessPermissionData
    {
        public const string PUBLIC_SCOPE = "Public";
        public const string PRIVATE_SCOPE = "Contributor";
        public const string PROJECT_AREA_SCOPE = "ProjectArea";
        public const string TEAM_AREA_SCOPE = "TeamArea";

        public string AccessScope { get; set; }

        /// <summary>The item id of the user or area that the scope names.</summary>
        public string ScopeOwnerItemId { get; set; }

        /// <summary>That user's or area's name as shown.</summary>
        public string ScopeOwnerlabel { get; set; }

        /// <summary>True when the access applies to the items below a folder too.</summary>
        public bool IncludeChildren { get; set; }
    }
}
