using System.Windows.Controls;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;
using com.ibm.team.workitem.ui.query.controller;

namespace com.ibm.team.workitem.ui.query.widgets
{
    /// <summary>
    /// Condition on a contributor attribute: the contributors the server offers as queryable
    /// values, chosen from a list (the list widget's behaviour). The query data and the current
    /// attribute values are accepted for the signature the condition panel calls.
    /// </summary>
    public class contributorwidget : listwidget
    {
        public contributorwidget(QueryEditorData data, ref Grid grid, UIItemSetDTO queryvals, PresentationDTO present,
            string selected, string op, UIItemDTO[] attributevals, VariableDTO[] variables, QueryEditorController control)
            : base(ref grid, queryvals, present, selected, op, variables, control)
        {
        }
    }

    /// <summary>
    /// Condition on a date attribute: the date is typed as text in the form the server takes
    /// (the text widget's behaviour).
    /// </summary>
    public class datewidget : textwidget
    {
        public datewidget(ref Grid grid, UIItemSetDTO queryvals, PresentationDTO present, string selected, string op,
            VariableDTO[] variables, UIItemDTO[] attributevals, QueryEditorController control)
            : base(ref grid, queryvals, present, selected, op, variables, control)
        {
        }
    }
}
