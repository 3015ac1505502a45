using System;
namespace com.ibm.team.scm.common
{
    /// <summary>
    /// An interface for describing a line of content in a merge editor. This content is used to load the 
    /// three versions of a file in the merge editor. This content can be used to produce a report summarizing 
    /// the actions performed on a merge resource.
    /// </summary>
    public interface IMergeStates {
        // / <summary>
        // / Returns the state id of the file that is being merged as "Ours". This can the contents of 
        // / the sandbox resource if the merge type is checkin.
        // / </summary>
        // / <returns>The state id of the after state.</returns>
        String GetAfterState();
        // / <summary>
        // / Returns the state id of the file that is being merged as "Base". This should be the state id
        // / provided by the getBeforeState() if the merge type is postdeliver. If the merge type is checkin
        // / then the result of getBeforeState() function should be unchanged.
        // / </summary>
        // / <returns>An array of state id's of the state before the merge(which is the base in three way merge).</returns>
        String[] GetBeforeStates();
    }
}
