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
        COMPONENT_ACTIONS_ROOT,
        STREAMS_ROOT
    }
}
