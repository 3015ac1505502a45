/*
 * Contracts for query editor tabs, which initialize, display and disable, and for widgets that
 * return their values as expression DTOs or terms.
 */
using com.ibm.team.workitem.common.expression;

namespace com.ibm.team.workitem.ui.query.controller {

	interface IMainTabInterface
	{
		void InitializeTab();
		void DisplayTab();
		void DisableTab();

	}

	interface IQueryWidget
	{
        JsonExpressionDTO returncurrentvalues();
        bool HasRunTimeParameter();
	}

   interface IQueryControlWidget
   {
        Term returntermexp();
   }   
}
