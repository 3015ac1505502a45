/*
 * Base for operations; Run returns true unless a subclass overrides it.
 */
namespace com.ibm.team.foundation.core.operations {

    abstract public class AbstractOperation {

        public virtual bool Run(com.ibm.team.foundation.core.operationrunner.IProgressMonitor monitor) {
            return true;
        }
    }
}
