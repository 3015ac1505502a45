using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    /// <summary>
    /// A literal of the fixed attribute "internalState"; the state group is set separately after
    /// construction and is zero until then.
    /// </summary>
    public class State : Literal
    {
        public State(String identifier, String displayName, Uri iconURL, ProjectAreaWorkingCopy pwc) :
            base(identifier, "internalState", displayName, iconURL, pwc)
        {
        }

        /// <summary>
        ///  Return the state group for the current state.
        /// </summary>
        /// <returns>States.NEW, States.OPEN, States.IN_PROGRESS, States.RESOLVED, or States.CLOSED as defined in com.ibm.team.workitem.common.expression.States</returns>
        public int StateGroup { get; set; }
    }
}
