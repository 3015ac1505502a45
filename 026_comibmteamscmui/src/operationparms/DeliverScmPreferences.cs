
namespace com.ibm.team.scm.ui.operationparms
{
  /// <summary>
  /// The deliver options of a caller: whether to warn when the change sets to deliver touch more
  /// files than were chosen, and what to do with pending changes (continue or fail; UseDefault
  /// leaves the deliver operation's own choice).
  /// </summary>
  public sealed class DeliverScmPreferences
  {
    public enum PendingChangesOption
    {
      Continue,
      Fail,
      UseDefault
    };

    public readonly bool WarnForExtraFiles;
    public readonly PendingChangesOption DeliverPendingChangesOption;

    public DeliverScmPreferences(bool warnForExtraFiles, PendingChangesOption deliverPendingChangesOption)
    {
      WarnForExtraFiles = warnForExtraFiles;
      DeliverPendingChangesOption = deliverPendingChangesOption;
    }
  }
}
