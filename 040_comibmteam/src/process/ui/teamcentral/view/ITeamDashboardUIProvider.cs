using com.ibm.team.process.ui.teamcentral.view;

namespace com.ibm.team.workitem.ui.teamdashboard.handlers
{
    /// <summary>
    /// The host of the team dashboard view (a service of the IDE). The dashboard's sections load
    /// into team central, so the view is the team central view.
    /// </summary>
    public interface ITeamDashboardUIProvider
    {
        TeamCentralUserControl GetTeamDashboardView();
    }
}
