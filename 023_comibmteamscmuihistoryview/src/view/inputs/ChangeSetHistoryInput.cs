/*
 * Declares an internal change set history input class with no members.
 */
namespace com.ibm.team.scm.ui.historyview.view.inputs
{
    internal class ChangeSetHistoryInput
    {
      
    }
}
