using com.ibm.team.filesystem.client.rest.parameters;

namespace com.ibm.team.filesystem.changeset.data
{
    /// <summary>
    /// What the change set explorer shows: the change sets (by id) of a repository, resolved in a
    /// context (a workspace or a snapshot), or, in compare mode, what two contexts hold; and the
    /// page it opens on. The view keeps the input it shows, so a refresh shows it again.
    /// </summary>
    public class ChangeSetConfigInput
    {
        /// <summary>
        /// How the change sets were asked for: opened one by one, as a group of related change
        /// sets, or as the difference of two contexts.
        /// </summary>
        public enum OpenMode
        {
            Open,
            LinkedGroup,
            Compare
        }

        public const OpenMode COMPAREMODE = OpenMode.Compare;

        /// <summary>
        /// The display types: the id of the page the view opens on.
        /// </summary>
        public const string CHANGESET = "com.ibm.team.filesystem.ui.changesetexplorer.changeset";
        public const string STRUCTURAL = "com.ibm.team.filesystem.ui.changesetexplorer.structural";

        public ChangeSetConfigInput()
        {
            DisplayType = CHANGESET;
            Mode = OpenMode.Open;
        }

        public string RepositoryURL { get; set; }

        public string[] ChangeSetIDs { get; set; }

        public string ComponentID { get; set; }

        /// <summary>
        /// The item the change sets are resolved in, and its type: "workspace" or "baselineset".
        /// </summary>
        public string ContextID { get; set; }

        public string ContextIDType { get; set; }

        public bool IsInComing { get; set; }

        public OpenMode Mode { get; set; }

        public string DisplayType { get; set; }

        /// <summary>
        /// Compare mode: the two contexts, the names of their "only in" groups, and the workspace or
        /// stream that owns each side's components (the shared one when both sides name the same).
        /// </summary>
        public ParmsContext ContextA { get; set; }

        public ParmsContext ContextB { get; set; }

        public string OnlyInGroupNameA { get; set; }

        public string OnlyInGroupNameB { get; set; }

        public string WorkspaceStreamContextID { get; set; }

        public string ComponentContainerItemIdA { get; set; }

        public string ComponentContainerItemIdB { get; set; }
    }
}
