namespace com.ibm.team.filesystem.changeset.ui
{
    /// <summary>
    /// Hands out the change set explorer's view, opening its tool window when it is closed. The
    /// source control package implements it.
    /// </summary>
    public interface IChangeSetExplorerViewProvider
    {
        ChangeSetExplorerView GetChangeSetExplorerView();
    }
}
