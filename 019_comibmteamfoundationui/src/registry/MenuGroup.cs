/*
 * Each group has one numeric value, spaced by ten from TOP at 0 to Properties at 150. Every other
 * name in a block is an alias set equal to the first name of that block, so aliases compare equal
 * and sort into the same group. Because several names share one value, ToString or Enum.GetName
 * may return any of those names, so code should compare values, not the text.
 */
namespace com.ibm.team.foundation.ui.registry
{
    /// <summary>
    /// The groups of a contributed menu, in the order they are shown; a separator stands between
    /// two groups. Names that callers use for the same group share its value.
    /// </summary>
    public enum MenuGroup
    {
        /// <summary>
        /// The lowest value, so this group is shown first.
        /// </summary>
        TOP = 0,
        PRIMARY_GROUP = TOP,
        Primary = TOP,
        One = TOP,
        PreferredThree = TOP,

        NEW_ITEM = 10,
        New = NEW_ITEM,
        ADD_GROUP = NEW_ITEM,
        SANDBOXEXPLORER_NEW = NEW_ITEM,

        NAVIGATE_OPEN = 20,
        OpenActions = NAVIGATE_OPEN,
        Navigate = NAVIGATE_OPEN,
        MENU_NAVIGATE_GROUP = NAVIGATE_OPEN,
        SANDBOXEXPLORER_EXPLORE = NAVIGATE_OPEN,
        SHOW_IN = NAVIGATE_OPEN,
        BUILD_RESULT_OPEN = NAVIGATE_OPEN,

        OPEN_AND_COMPARE = 30,
        Compare = OPEN_AND_COMPARE,
        BUILD_RESULT_COMPARE = OPEN_AND_COMPARE,

        EDIT = 40,
        Edit = EDIT,
        EDIT_GROUP = EDIT,
        EditGroup = EDIT,
        EditWhoops = EDIT,
        AfterEdition = EDIT,
        Rename = EDIT,
        COPY_LOCATION = EDIT,
        BUILD_RESULT_MODIFY = EDIT,

        MOVE_COPY = 50,
        FILE_ACTIONS = MOVE_COPY,
        FILE_MANAGEMENT = MOVE_COPY,
        SANDBOXEXPLORER_FILE = MOVE_COPY,

        ACTION = 60,
        Action = ACTION,
        Actions = ACTION,
        ACTION_GROUP_1 = ACTION,
        COMMAND = ACTION,
        COMMAND_GROUP = ACTION,
        STANDARD_COMMANDS = ACTION,
        CO_COMMANDS = ACTION,
        BUILD_DEFINITION = ACTION,

        ACTION_GROUP_2 = 70,
        Block = ACTION_GROUP_2,
        Reservation = ACTION_GROUP_2,
        WORKSPACE_RESOURCE = ACTION_GROUP_2,

        ACTION_GROUP_3 = 80,
        LOAD = ACTION_GROUP_3,
        UPDATE_GROUP = ACTION_GROUP_3,

        TEAM = 90,
        ACCEPT_ACTION = TEAM,
        CHANGESET_ACTION = TEAM,
        Changesets = TEAM,
        VCS_CHANGE_SET_AND_BASELINE = TEAM,
        RepoChanges = TEAM,
        ShareChanges = TEAM,
        SHARE = TEAM,
        Manage = TEAM,
        FS_Global_Repository_Group = TEAM,
        NETWORK = TEAM,

        Group3 = 100,
        IMPL = Group3,
        MENU_GROUP_4 = Group3,
        Ignore = Group3,

        /// <summary>
        /// ContributedMenuItem starts in this group, so an item that sets no group lands after
        /// Group3 and before BEFORE_CUSTOM.
        /// </summary>
        DEFAULT = 110,
        Default = DEFAULT,
        NORMAL = DEFAULT,
        GENERAL = DEFAULT,
        GLOBAL = DEFAULT,
        MIDDLE = DEFAULT,
        CONTENT = DEFAULT,
        PART_CONTENT = DEFAULT,
        CONTEXT_MENU = DEFAULT,
        SEARCH = DEFAULT,

        BEFORE_CUSTOM = 120,
        ExternalCommands = BEFORE_CUSTOM,
        OTHER = BEFORE_CUSTOM,
        Remaining = BEFORE_CUSTOM,

        /// <summary>
        /// Ranks after the custom commands and before the view group.
        /// </summary>
        BEFORE_REMOVE = 130,
        Delete = BEFORE_REMOVE,
        SANDBOX_EXPLORER_REMOVE = BEFORE_REMOVE,
        BUILD_RESULT_DELETE = BEFORE_REMOVE,

        VIEW_GROUP = 140,
        EXPANDER = VIEW_GROUP,

        /// <summary>
        /// The highest value, so this group is shown last; Last names the same value.
        /// </summary>
        Properties = 150,
        Last = Properties
    }
}
