/*
 * Lists the kinds of tree node; DEFAULT comes first, so it is the zero value an unassigned
 * TATreeItemType field holds.
 */
namespace com.ibm.team.process.ui.internalimpl
{
    public enum TATreeItemType
    {
        DEFAULT,
        REPOSITORY_CONNECTIONS_ROOT,
        REPOSITORY_CONNECTIONS_OBJECT,
        PROJECT_AREA,
        FAVOURITES,
        FEEDS_ROOT,
        FEEDS_OBJECT,
        MYWORKSPACES_ROOT,
        MY_TEAM_AREA_ROOT,
        TEAM_AREA_OBJECT,
        CONTRIBUTOR_OBJECT,
        WORKITEM_HISTORY_ROOT,
        SANDBOX_ROOT
    }
}
