/*
 * Holds the inputs for four steps of building the change summary: fetching the consolidated
 * changes report, parsing it, fetching the path report for a workspace, and parsing that. Every
 * step gets the view's model. The two fetch steps also get the repository, and the path fetch gets
 * the workspace id and name. All values are set in the constructors and cannot be changed
 * afterwards.
 */
using com.ibm.team.filesystem.changesummary.view;
using com.ibm.team.repository.common;

namespace com.ibm.team.filesystem.changesummary.data
{
    /// <summary>
    /// The input of the steps that compute the change summary: the view's model, and the
    /// repository (and the workspace) the step asks.
    /// </summary>
    public class ParmsGetConsolidatedChangesReport
    {
        public ParmsGetConsolidatedChangesReport(ChangeSummaryViewModel model, ITeamRepository repository)
        {
            Model = model;
            Repository = repository;
        }

        public ChangeSummaryViewModel Model { get; private set; }

        public ITeamRepository Repository { get; private set; }
    }

    /// <summary>
    /// Only the model is carried; the parse steps are given no repository.
    /// </summary>
    public class ParmsParseConsolidatedChangesReport
    {
        public ParmsParseConsolidatedChangesReport(ChangeSummaryViewModel model)
        {
            Model = model;
        }

        public ChangeSummaryViewModel Model { get; private set; }
    }

    public class ParmsGetConsolidatedChangesPathReport
    {
        /// <summary>
        /// None of the arguments are checked here, so a null workspace id or name is passed on as
        /// it is.
        /// </summary>
        public ParmsGetConsolidatedChangesPathReport(ChangeSummaryViewModel model, ITeamRepository repository, string workspaceId, string workspaceName)
        {
            Model = model;
            Repository = repository;
            WorkspaceId = workspaceId;
            WorkspaceName = workspaceName;
        }

        public ChangeSummaryViewModel Model { get; private set; }

        public ITeamRepository Repository { get; private set; }

        public string WorkspaceId { get; private set; }

        public string WorkspaceName { get; private set; }
    }

    /// <summary>
    /// Like ParmsParseConsolidatedChangesReport, this carries only the model and no repository.
    /// </summary>
    public class ParmsParseConsolidatedChangesPathReport
    {
        public ParmsParseConsolidatedChangesPathReport(ChangeSummaryViewModel model)
        {
            Model = model;
        }

        public ChangeSummaryViewModel Model { get; private set; }
    }
}
