/*
 * Declares one contract for getting the Team Central user control from whatever implements it.
 */
using com.ibm.team.process.ui.teamcentral.view;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.process.ui.teamcentral.view
{
    public interface ITeamCentralPackage
    {
        TeamCentralUserControl GetTeamCentralView();
    }
}
