/*
 * Builds the ordered list of attribute columns for a query view. Each view column's identifier is
 * resolved through a factory built from the project area, and identifiers that resolve to null are
 * dropped. The constraints are then applied in their list order to move or remove columns. The
 * Constraints setter must be called before GetAttributeColumns, because ApplyConstraints iterates
 * that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.explorer.internalimpl.queries;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    public class AttributeColumnManager
    {
        private List<Constraint> constraints;

        private readonly AttributeColumnFactory factory;

        public List<Constraint> Constraints
        {
            set { constraints = value; }
        }

        public AttributeColumnManager(ProjectAreaWorkingCopy projectArea)
        {
            factory = new AttributeColumnFactory(projectArea);
        }

        public List<AttributeColumn> GetAttributeColumns(QueryView view)
        {
            List<AttributeColumn> columns = new List<AttributeColumn>();

            foreach (QueryViewColumn column in view.Columns)
            {
                AttributeColumn workItemAttribute = factory.GetColumn(column.AttributeIdentifier);
                if (workItemAttribute != null)
                {
                    columns.Add(workItemAttribute);
                }
            }

            ApplyConstraints(columns);

            return columns;
        }

        private void ApplyConstraints(List<AttributeColumn> columns)
        {
            foreach (Constraint constraint in constraints)
            {
                AttributeColumn column = factory.GetColumn(constraint.Identifier);
                if (column == null)
                {
                    continue;
                }
                // A column moves rather than duplicates: with [A,B,C] and C at index 0 the result
                // is [C,A,B], while an index of -1 leaves [A,B]; Insert throws
                // ArgumentOutOfRangeException past Count.
                if (columns.Contains(column))
                {
                    columns.Remove(column);
                }
                if (constraint.Index > -1)
                {
                    columns.Insert(constraint.Index, column);
                }
            }
        }
    }
}
