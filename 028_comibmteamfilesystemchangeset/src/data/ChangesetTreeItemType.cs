/*
 * Kinds of change set tree nodes; GetDefaultIcon gives an image path for eight of them and null
 * for the other five.
 */
namespace com.ibm.team.filesystem.changeset.data
{
    public enum ChangesetTreeItemType
    {
        BASELINE = 0,
        COMPONENT = 1,
        FOLDER = 2,
        IN_FOLDER = 3,
        OUT_FOLDER = 4,
        FILE = 5,
        SYMLINK = 6,
        CHANGESET = 7,
        OUTGOING_CHANGESET = 8,
        INCOMING_CHANGESET = 9,
        UNRESOLVED = 10,
        GROUP = 11,
        UNKNOWN = 12
    }
}
