using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;

namespace com.ibm.team.workitem.ui.explorer.internalimpl
{

    /// <summary>
    /// Phases of a retrieval; Cancelled and Finished end it.
    /// </summary>
    public enum RetrievalEvent {
        Started, InProgress, Cancelled, Finished
    }
    /// <summary>
    /// Severity levels in increasing order, with CANCEL for a cancelled operation.
    /// </summary>
    public enum Status {
        OK, INFO, WARNING, ERROR, CANCEL
    }

    /// <summary>
    /// The interface for a source of work items (e.g. a query or the contents of a tag).
    /// </summary>
    public interface IWorkItemSource {
        /// <summary>
        /// Returns the name of the source.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The repository and project area the source reads from.
        /// </summary>
        ITeamRepository TeamRepository { get; }
        ProjectAreaWorkingCopy ProjectArea { get; }

        /// <summary>
        /// Returns an object giving a definition of the source; the object is always the same for the same source,
        /// meaning that it can be used to compare sources.
        /// </summary>
        object Definition { get; }

        /// <summary>
        /// Decides how the work items of this source are fetched.
        /// </summary>
        WorkItemRetrievalStrategy RetrievalStrategy { get; }

        /// <summary>
        /// Returns whether it is possible to edit a view resulting from this source in the work item navigator.
        /// </summary>
        bool IsEditable { get; }

        /// <summary>
        /// Returns whether this source is able to calulate score values.
        /// </summary>
        bool IsScored { get; }

        /// <summary>
        /// Returns whether the work items of this source are resolved and available.
        /// </summary>
        bool IsResolved { get; }

        /// <summary>
        /// Returns whether it is possible to reveal relationships in a view resulting from this source in the work
        /// items navigator.
        /// </summary>
        bool HasRelationShips { get; }

        /// <summary>
        /// Resolves this source.
        /// </summary>
        /// <param name="monitor">the progress monitor to be used for the operation</param>
        void Resolve(IProgressMonitor monitor);

        /// <summary>
        /// Returns the view of this source, with defaultId used to select a default view.
        /// </summary>
        QueryView GetView(string defaultId);
    }

}
