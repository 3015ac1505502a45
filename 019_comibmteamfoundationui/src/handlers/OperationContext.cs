using com.ibm.team.foundation.core.operations;

namespace com.ibm.team.foundation.ui.handlers
{
    /// <summary>
    /// The surroundings of an operation that an OperationCommandHandler runs: work to do before
    /// it (which may stop it) and after it. This one does nothing and lets every operation run.
    /// </summary>
    public class OperationContext
    {
        /// <summary>
        /// Hands the context what it works on, such as the selected items.
        /// </summary>
        public virtual void SetContext(object input)
        {
        }

        /// <summary>
        /// False stops the operation before it runs.
        /// </summary>
        public virtual bool PreRunOperation(AbstractOperation operation, OperationCommandHandler handler)
        {
            return true;
        }

        public virtual bool PostRunOperation(AbstractOperation operation, OperationCommandHandler handler, bool cancelledOrException)
        {
            return true;
        }
    }
}
