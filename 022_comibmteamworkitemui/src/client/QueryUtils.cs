using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.json;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.client.util
{
    /// <summary>
    /// Builds the query expressions the work item views run. Attribute ids are the server's:
    /// "projectArea", "teamArea", "owner", "creator", "target" (planned for), "id", "stateGroup"
    /// ("open", "inProgress", "closed"), "approvals" and "fullText". The variables "currentUser"
    /// and "currentIteration" are resolved by the server for the logged-in user.
    /// </summary>
    public static class QueryUtils
    {
        public const string IS = "is";
        public const string IS_NOT = "isNot";
        public const string CONTAINS = "contains";
        public const string FULL_TEXT = "fullText";
        public const string CURRENT_USER = "currentUser";
        public const string CURRENT_ITERATION = "currentIteration";

        private static AttributeExpression Condition(string attributeId, string operatorId, params string[] values)
        {
            return new AttributeExpression(attributeId, operatorId, values, null);
        }

        private static AttributeExpression VariableCondition(string attributeId, string operatorId, string variable)
        {
            return new AttributeExpression(attributeId, operatorId, null, new[] { variable });
        }

        private static Statement Sorted(Expression expression, string sortBy, bool ascending)
        {
            return new Statement(expression, new SelectClause(), new List<SortCriteria> { new SortCriteria(sortBy, ascending) });
        }

        /// <summary>Work items that hold the text (full text search).</summary>
        public static Expression CreateFullTextExpression(string text)
        {
            return Condition(FULL_TEXT, CONTAINS, text);
        }

        /// <summary>Unresolved work items only, unless resolved ones are included too.</summary>
        public static Expression CreateStateExpression(bool includeResolved)
        {
            return includeResolved ? new Term(Operator.And) : Condition("stateGroup", IS_NOT, "closed");
        }

        public static Expression CreateProjectAreaExpression(ProjectAreaWorkingCopy projectArea)
        {
            return Condition("projectArea", IS, projectArea.DTO.ItemId);
        }

        public static Expression CreateTeamAreaExpression(string teamAreaId)
        {
            return Condition("teamArea", IS, teamAreaId);
        }

        public static Expression CreateMatchingIterationIdExpression(string iterationId)
        {
            return Condition("target", IS, iterationId);
        }

        public static Expression CreateMatchingOwnerIdExpression(string ownerId)
        {
            return Condition("owner", IS, ownerId);
        }

        /// <summary>The work items with these ids, in the project area when one is given.</summary>
        public static Expression CreateMatchingWorkItemsExpression(List<string> workItemIds, ProjectAreaWorkingCopy projectArea)
        {
            Term term = new Term(Operator.And);
            term.AddExpression(new AttributeExpression("id", IS, workItemIds, null));
            if (projectArea != null)
            {
                term.AddExpression(CreateProjectAreaExpression(projectArea));
            }
            return term;
        }

        /// <summary>Open work items owned by me and planned for the current iteration.</summary>
        public static Statement CreateCurrentWorkExpression()
        {
            return Sorted(new Term(Operator.And, new Expression[] {
                VariableCondition("owner", IS, CURRENT_USER), CreateStateExpression(false),
                VariableCondition("target", IS, CURRENT_ITERATION) }), "internalPriority", false);
        }

        /// <summary>Open work items owned by me and planned for later than the current iteration.</summary>
        public static Statement CreateFutureWorkExpression()
        {
            return Sorted(new Term(Operator.And, new Expression[] {
                VariableCondition("owner", IS, CURRENT_USER), CreateStateExpression(false),
                VariableCondition("target", IS_NOT, CURRENT_ITERATION) }), "internalPriority", false);
        }

        /// <summary>Work items with an approval that waits for my decision.</summary>
        public static Statement CreatePendingApprovalsExpression()
        {
            return Sorted(new Term(Operator.And, new Expression[] {
                VariableCondition("approvals", "pendingFor", CURRENT_USER), CreateStateExpression(false) }), "modified", false);
        }

        /// <summary>Open work items that I created.</summary>
        public static Statement CreatePendingRequestsforUserExpression()
        {
            return Sorted(new Term(Operator.And, new Expression[] {
                VariableCondition("creator", IS, CURRENT_USER), CreateStateExpression(false) }), "modified", false);
        }

        /// <summary>All work items, sorted by id.</summary>
        public static Statement CreateEmptyStatement()
        {
            return Sorted(new Term(Operator.And), "id", true);
        }

        /// <summary>A stored query: its conditions, with the view's columns and sorting.</summary>
        public static Statement CreateStatement(EditableQueryDTO query)
        {
            return new Statement(CreateTermExpression(query.Expression), new SelectClause(), new List<SortCriteria>());
        }

        /// <summary>Conditions from the web editor with the columns and sorting it chose.</summary>
        public static Statement CreateStatement(JSONObject expression, string[] resultColumns, string[] sortColumns, bool[] sortDirection)
        {
            List<SortCriteria> sortCriteria = new List<SortCriteria>();
            for (int i = 0; sortColumns != null && i < sortColumns.Length; i++)
            {
                sortCriteria.Add(new SortCriteria(sortColumns[i], sortDirection != null && i < sortDirection.Length && sortDirection[i]));
            }
            return new Statement(new JsonExpression(expression), new SelectClause(resultColumns), sortCriteria);
        }

        /// <summary>The conditions of a stored query as an expression.</summary>
        public static Expression CreateTermExpression(TermDTO dto)
        {
            Term term = new Term(dto != null && "OR".Equals(dto.Operator, StringComparison.OrdinalIgnoreCase) ? Operator.Or : Operator.And);
            if (dto == null)
            {
                return term;
            }
            foreach (AttributeExpressionDTO expression in dto.AttributeExpressions ?? new AttributeExpressionDTO[0])
            {
                List<string> values = new List<string>();
                foreach (UIItemDTO value in expression.Values ?? new UIItemDTO[0])
                {
                    values.Add(value.Id);
                }
                List<string> variables = new List<string>();
                foreach (VariableDTO variable in expression.Variables ?? new VariableDTO[0])
                {
                    variables.Add(variable.Id);
                }
                term.AddExpression(new AttributeExpression(expression.Attribute != null ? expression.Attribute.Id : null,
                    expression.Operator != null ? expression.Operator.Id : null, values, variables));
            }
            foreach (TermDTO child in dto.TermExpressions ?? new TermDTO[0])
            {
                term.AddExpression(CreateTermExpression(child));
            }
            return term;
        }

        /// <summary>A condition with the values and variables the user chose for a parameter.</summary>
        public static AttributeExpression CreateAttributeExpressionForParameters(string attributeId, string operatorId, List<string> values, List<VariableDTO> variables)
        {
            List<string> variableIds = new List<string>();
            foreach (VariableDTO variable in variables ?? new List<VariableDTO>())
            {
                variableIds.Add(variable.Id);
            }
            return new AttributeExpression(attributeId, operatorId, values, variableIds);
        }

        /// <summary>The parameter values of a query by parameter name, as JSON.</summary>
        public static JSONObject CreatejsonParameterValues(Dictionary<string, AttributeExpression> parameterExpressions)
        {
            JSONObject json = new JSONObject();
            foreach (KeyValuePair<string, AttributeExpression> parameter in parameterExpressions)
            {
                json.Put(parameter.Key, parameter.Value.GetConditions());
            }
            return json;
        }

        /// <summary>Whether the expression searches the full text (so results have a score).</summary>
        public static bool IsFullTextExpression(Expression expression)
        {
            if (expression is Statement)
            {
                return IsFullTextExpression(((Statement)expression).Expression);
            }
            if (expression is AttributeExpression)
            {
                return FULL_TEXT.Equals(((AttributeExpression)expression).AttributeId);
            }
            if (expression is Term)
            {
                return ((Term)expression).Expressions.Exists(IsFullTextExpression);
            }
            return false;
        }

        /// <summary>
        /// The connected project area that the expression's project area condition names; when
        /// none of the connected project areas of the repository matches, isDisconnected is set
        /// and null returned.
        /// </summary>
        public static ProjectAreaWorkingCopy GetProjectArea(Expression expression, ITeamRepository repository, out bool isDisconnected, IProgressMonitor monitor)
        {
            string projectAreaId = FindValue(expression, "projectArea");
            isDisconnected = true;
            if (projectAreaId == null || repository == null)
            {
                return null;
            }
            foreach (ProjectAreaWorkingCopy projectArea in ProcessClient.DefaultInstance.GetConnectedProjectAreas(repository))
            {
                if (projectAreaId.Equals(projectArea.DTO.ItemId))
                {
                    isDisconnected = false;
                    return projectArea;
                }
            }
            return null;
        }

        private static string FindValue(Expression expression, string attributeId)
        {
            if (expression is Statement)
            {
                return FindValue(((Statement)expression).Expression, attributeId);
            }
            AttributeExpression attributeExpression = expression as AttributeExpression;
            if (attributeExpression != null)
            {
                return attributeId.Equals(attributeExpression.AttributeId) && attributeExpression.Values.Count > 0 ? attributeExpression.Values[0] : null;
            }
            Term term = expression as Term;
            if (term != null)
            {
                foreach (Expression child in term.Expressions)
                {
                    string value = FindValue(child, attributeId);
                    if (value != null)
                    {
                        return value;
                    }
                }
            }
            return null;
        }
    }
}
