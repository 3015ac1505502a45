/*
 * Kinds of node the repository file browser tree can show.
 */
namespace com.ibm.team.scm.ui.filebrowser
{
    public enum RepositoryItemType
    {
        WORKSPACE, COMPONENT, FOLDER, FILE, SYM_LINK, UNKNOWN
    }
}
