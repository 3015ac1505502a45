
/*
 * Immutable options for an accept operation: whether to warn about extra files, how to treat
 * pending changes, whether to check for conflicts with existing and new files, and which
 * AskOnUnresolvedChanges actions apply to existing and new unresolved changes. Every value is a
 * readonly field set once in the constructor.
 */
namespace com.ibm.team.scm.ui.operationparms
{
  public sealed class AcceptScmPreferences
  {
    public enum PendingChangesOption
    {
      /// <summary>
      /// checkin pending changes before doing accept
      /// </summary>
      CheckinBeforeAccept,
      /// <summary>
      /// don't checkin pending changes before doing accept
      /// </summary>
      DontCheckin,
      /// <summary>
      /// Use default preference setting
      /// </summary>
      UseDefault
    };

    public readonly bool WarnForExtraFiles;
    public readonly PendingChangesOption Option;
    public readonly bool CheckForConflictWithExistingFiles;
    public readonly bool CheckForConflictWithNewFiles;
    public readonly AskOnUnresolvedChanges ExistingUnresolvedChangesAction;
    public readonly AskOnUnresolvedChanges NewUnresolvedChangesAction;

    /// <summary>
    /// The short form turns both conflict checks off and leaves both unresolved-change actions
    /// null.
    /// </summary>
    public AcceptScmPreferences(bool warnForExtraFiles, PendingChangesOption option) : this(warnForExtraFiles, option,
      false, false, null, null)
    { }
    public AcceptScmPreferences(bool warnForExtraFiles, PendingChangesOption option, bool checkForConflictWithExistingFiles, bool checkForConflitWithNewFiles,
                                 AskOnUnresolvedChanges existingUnresolvedChangesAction, AskOnUnresolvedChanges newUnresolvedChangesAction)
    {
      WarnForExtraFiles = warnForExtraFiles;
      Option = option;
      CheckForConflictWithExistingFiles = checkForConflictWithExistingFiles;
      CheckForConflictWithNewFiles = checkForConflitWithNewFiles;
      ExistingUnresolvedChangesAction = existingUnresolvedChangesAction;
      NewUnresolvedChangesAction = newUnresolvedChangesAction;
    }
  }
}
