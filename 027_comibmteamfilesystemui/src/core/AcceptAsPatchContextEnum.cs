/*
 * Three contexts, Workspace, Baseline and BaselineSet; Workspace comes first, so it is the
 * default.
 */
namespace com.ibm.team.filesystem.ui.core
{
    public enum AcceptAsPatchContextEnum
    {
        Workspace, Baseline, BaselineSet
    }
}
