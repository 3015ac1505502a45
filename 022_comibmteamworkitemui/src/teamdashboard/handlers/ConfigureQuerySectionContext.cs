/*
 * Names the two contexts, login and configure, for a query section.
 */
namespace com.ibm.team.workitem.ui.teamdashboard.handlers {

	enum ConfigureQuerySectionContext {
		CONTEXT_LOGIN, CONTEXT_CONFIGURE
	}

}
