using com.ibm.team.foundation.ui;
using com.ibm.team.process.ui.utils;

namespace com.ibm.team.process.ui.internalimpl
{
    /// <summary>
    /// A utility class that represents a dummy object that is used
    /// to create the team area root item
    /// </summary>
    public class MyTeamAreaRootDummyHandle
    {
        /// <summary>
        /// Only a marker for the team area root item; it carries no state.
        /// </summary>
        public MyTeamAreaRootDummyHandle()
        {
        }
    }
}
