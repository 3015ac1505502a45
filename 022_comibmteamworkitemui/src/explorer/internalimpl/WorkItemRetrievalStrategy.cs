using com.ibm.team.workitem.common.expression;
using System.Collections.Generic;
using com.ibm.team.foundation.json;

namespace com.ibm.team.workitem.ui.explorer.internalimpl
{
    /// <summary>
    /// A strategy for retrieving workitems to show in an explorer page
    /// </summary>
    public class WorkItemRetrievalStrategy
    {
        /// <summary>
        /// The Expression that describes the workitems to be shown.
        /// </summary>
        public Expression Expression { get; set; }

        /// <summary>
        /// The ids of the columns to show in a list view.  Null means use
        /// default settings for user.  Empty list means show only id.
        /// </summary>
        public List<string> ColumnIdentifiers { get; set; }

        /// <summary>
        /// The columns along which to sort.  Null or empty for no sorting.
        /// </summary>
        public List<string> SortColumns { get; set; }

        /// <summary>
        /// The sort directions for the corresponding columns.  Null or empty
        /// for ascending order.
        /// </summary>
        public List<string> SortDirections { get; set; }

        /// <summary>
        /// The parameterValueExpression to be used to perform query. When
        /// parameters is present for a given Workitem Query.
        /// </summary>
        public JSONObject ParameterValueExpression { get; set; }

        /// <summary>
        /// Only Expression is set here. Columns, sorting and parameter values stay null, which by
        /// the rules above means default columns, no sorting and no parameters.
        /// </summary>
        public WorkItemRetrievalStrategy(Expression expression)
        {
            Expression = expression;
        }
    }
}
