/*
 * Numeric change-set state kinds; labels are chosen by comparing these values as ints.
 */
namespace com.ibm.team.scm.ui.historyview.merges
{
    #region NODE TYPE
    public enum NodeType
    {
        BEFORE = 0,
        AFTER = 1,
        MERGE = 2,
        UNDO = 3,
        DELETE = 4,
        ADDITION = 5,
        RENAME = 6,
        MOVE = 7
    }
    #endregion // NODE TYPE
}
