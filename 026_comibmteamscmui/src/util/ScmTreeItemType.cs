namespace com.ibm.team.scm.ui.util
{
    /// <summary>
    /// Kind of a node in the source control trees of the team artifacts view; it picks the
    /// node's icon, sort order and tooltip.
    /// </summary>
    public enum ScmTreeItemType
    {
        DEFAULT,
        WORKSPACE_GROUP,
        WORKSPACE,
        COMPONENT,
        COMPONENT_FOLDER,
        STREAMS,
        STREAM,
        STREAM_NOT_CONNECTED,
        // The streams node and the repository node of the my workspaces tree, under the names
        // the team artifacts view's menus (014) give them.
        COMPONENT_ACTIONS_ROOT = WORKSPACE_GROUP,
        STREAMS_ROOT = STREAMS
    }
}
