namespace com.ibm.team.scm.ui.operationparms
{
    /// <summary>
    /// What an accept does with unresolved changes: ask the user whether to go on.
    /// </summary>
    public class AskOnUnresolvedChanges
    {
    }
}
