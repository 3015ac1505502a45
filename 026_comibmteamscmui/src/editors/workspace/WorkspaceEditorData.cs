namespace com.ibm.team.scm.ui.editors.workspace
{
    public class WorkspaceEditorData
    {
    }
}
