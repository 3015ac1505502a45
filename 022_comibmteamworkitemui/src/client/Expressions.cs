/*
 * Models a work item query in memory and turns it into JSON shaped like the server's TermDTO. Each
 * Expression subclass answers GetConditions: a single attribute condition wraps itself in a
 * one-element AND term, a Term puts attribute conditions in its attributeExpressions array and
 * nests every other child, recursively, in termExpressions, JSON conditions are returned as given,
 * and a Statement returns its inner expression's conditions while carrying columns and sort order
 * beside them. Missing conditions fall back to an empty AND term. QueryDescriptorHandle pairs a
 * stored query's item id with its project area.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.foundation.json;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.common.expression
{
    /// <summary>How the parts of a term combine.</summary>
    public enum Operator
    {
        And,
        Or
    }

    /// <summary>
    /// A query condition. Its conditions are JSON in the shape of a TermDTO: an "operator", the
    /// "attributeExpressions" (attribute, operator, values, variables) and nested
    /// "termExpressions".
    /// </summary>
    public abstract class Expression
    {
        public abstract JSONObject GetConditions();

        /// <summary>
        /// Both arrays are always present, even when empty: NewTerm("AND") gives operator "AND"
        /// with empty attributeExpressions and termExpressions, which is also the "no conditions"
        /// result used throughout.
        /// </summary>
        internal static JSONObject NewTerm(string op)
        {
            JSONObject term = new JSONObject();
            term.Put("operator", op);
            term.Put("attributeExpressions", new JSONArray());
            term.Put("termExpressions", new JSONArray());
            return term;
        }
    }

    /// <summary>One condition on one attribute.</summary>
    public class AttributeExpression : Expression
    {
        public AttributeExpression(string attributeId, string operatorId, IList<string> values, IList<string> variables)
        {
            AttributeId = attributeId;
            OperatorId = operatorId;
            // The lists are copied, so later changes to the caller's lists do not reach the
            // expression; null becomes an empty list.
            Values = values != null ? new List<string>(values) : new List<string>();
            Variables = variables != null ? new List<string>(variables) : new List<string>();
        }

        public string AttributeId { get; private set; }

        public string OperatorId { get; private set; }

        public List<string> Values { get; private set; }

        /// <summary>Variable ids (such as "currentUser") the server puts in place of values.</summary>
        public List<string> Variables { get; private set; }

        /// <summary>
        /// Every id is wrapped in an object with an "id" key: attribute "stateGroup", operator
        /// "isNot" and values ["closed"] give attribute {"id":"stateGroup"}, operator
        /// {"id":"isNot"}, values [{"id":"closed"}] and an empty variables array.
        /// </summary>
        internal JSONObject ToJson()
        {
            JSONObject json = new JSONObject();
            json.Put("attribute", Item(AttributeId));
            json.Put("operator", Item(OperatorId));
            JSONArray values = new JSONArray();
            foreach (string value in Values)
            {
                values.Add(Item(value));
            }
            json.Put("values", values);
            JSONArray variables = new JSONArray();
            foreach (string variable in Variables)
            {
                variables.Add(Item(variable));
            }
            json.Put("variables", variables);
            return json;
        }

        private static JSONObject Item(string id)
        {
            JSONObject item = new JSONObject();
            item.Put("id", id);
            return item;
        }

        public override JSONObject GetConditions()
        {
            JSONObject term = NewTerm("AND");
            ((JSONArray)term.Get("attributeExpressions")).Add(ToJson());
            return term;
        }
    }

    /// <summary>Conditions joined by AND or OR.</summary>
    public class Term : Expression
    {
        /// <summary>
        /// The Expressions property returns this list itself, not a copy.
        /// </summary>
        private readonly List<Expression> expressions = new List<Expression>();

        public Term(Operator op)
        {
            Operator = op;
        }

        /// <summary>
        /// Null members of the sequence are dropped by AddExpression.
        /// </summary>
        public Term(Operator op, IEnumerable<Expression> expressions) : this(op)
        {
            foreach (Expression expression in expressions)
            {
                AddExpression(expression);
            }
        }

        public Operator Operator { get; private set; }

        public List<Expression> Expressions
        {
            get { return expressions; }
        }

        public void AddExpression(Expression expression)
        {
            if (expression != null)
            {
                expressions.Add(expression);
            }
        }

        public override JSONObject GetConditions()
        {
            // Only Operator.And maps to "AND"; Or maps to "OR".
            JSONObject term = NewTerm(Operator == Operator.And ? "AND" : "OR");
            foreach (Expression expression in expressions)
            {
                // Attribute conditions are placed flat, through ToJson, instead of each being
                // wrapped in its own term; a Term, JsonExpression or Statement child is nested
                // through its own GetConditions. An AND of an owner condition and an OR of two
                // state conditions gives one attribute expression plus one nested term holding
                // two.
                AttributeExpression attributeExpression = expression as AttributeExpression;
                if (attributeExpression != null)
                {
                    ((JSONArray)term.Get("attributeExpressions")).Add(attributeExpression.ToJson());
                }
                else
                {
                    ((JSONArray)term.Get("termExpressions")).Add(expression.GetConditions());
                }
            }
            return term;
        }
    }

    /// <summary>Conditions given as JSON, as the web query editor sends them.</summary>
    public class JsonExpression : Expression
    {
        private readonly JSONObject conditions;

        public JsonExpression(JSONObject conditions)
        {
            this.conditions = conditions;
        }

        public override JSONObject GetConditions()
        {
            // The stored JSON object itself is returned, so changes the caller makes to it affect
            // later calls; null conditions give an empty AND term.
            return conditions ?? NewTerm("AND");
        }
    }

    /// <summary>The columns a query returns; empty for the view's columns.</summary>
    public class SelectClause
    {
        private readonly List<string> columns = new List<string>();

        public SelectClause()
        {
        }

        public SelectClause(IEnumerable<string> columns)
        {
            // Null columns leave the list empty, which means the view's columns.
            if (columns != null)
            {
                this.columns.AddRange(columns);
            }
        }

        public List<string> Columns
        {
            get { return columns; }
        }
    }

    /// <summary>Sorting by one attribute.</summary>
    public class SortCriteria
    {
        public SortCriteria(string attributeIdentifier, bool isAscending)
        {
            AttributeIdentifier = attributeIdentifier;
            IsAscending = isAscending;
        }

        public string AttributeIdentifier { get; private set; }

        public bool IsAscending { get; private set; }
    }

    /// <summary>A complete query: its conditions, the columns it selects and its sort order.</summary>
    public class Statement : Expression
    {
        public Statement(Expression expression, SelectClause selectClause, List<SortCriteria> sortCriteria)
        {
            Expression = expression;
            // Null select clause and sort list are replaced by empty ones, so only Expression can
            // be null afterwards.
            SelectClause = selectClause ?? new SelectClause();
            SortCriteria = sortCriteria ?? new List<SortCriteria>();
        }

        public Expression Expression { get; private set; }

        public SelectClause SelectClause { get; private set; }

        public List<SortCriteria> SortCriteria { get; private set; }

        public override JSONObject GetConditions()
        {
            // Columns and sort criteria are not part of the conditions JSON; a null inner
            // expression gives an empty AND term.
            return Expression != null ? Expression.GetConditions() : NewTerm("AND");
        }
    }
}

namespace com.ibm.team.workitem.common.query
{
    /// <summary>A stored query of a project area, by its item id.</summary>
    public class QueryDescriptorHandle
    {
        public QueryDescriptorHandle(string itemId, ProjectAreaWorkingCopy projectArea)
        {
            ItemId = itemId;
            ProjectArea = projectArea;
        }

        public string ItemId { get; private set; }

        public ProjectAreaWorkingCopy ProjectArea { get; private set; }
    }
}
