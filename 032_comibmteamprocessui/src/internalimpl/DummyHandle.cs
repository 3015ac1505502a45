namespace com.ibm.team.process.ui.internalimpl
{
    /// <summary>
    /// A utility class that represents a dummy object that is used
    /// to create an invisible TreeItem in view trees.
    /// </summary>
    public class DummyHandle
    {
        /// <summary>
        /// Only a placeholder; it carries no state.
        /// </summary>
        public DummyHandle()
        {
            //EMPTY
        }
    }
}
