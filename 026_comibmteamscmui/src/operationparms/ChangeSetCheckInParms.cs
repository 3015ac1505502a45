using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.operationparms
{
  /// <summary>
  /// class for passing the operation parameter for a change set check-in
  /// </summary>
  public sealed class ChangeSetCheckinParms
  {
    /// <summary>
    /// When true, the check-in asks the user for a comment.
    /// </summary>
    public readonly bool AskForCheckinComment;

    public ChangeSetCheckinParms(bool askForCheckinComment)
    {
      AskForCheckinComment = askForCheckinComment;
    }
  }
}
