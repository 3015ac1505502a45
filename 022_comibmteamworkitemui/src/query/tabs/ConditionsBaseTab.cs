using System.Windows.Controls;
using com.ibm.team.workitem.common.expression;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.query.controller;

namespace com.ibm.team.workitem.ui.query.tabs
{
    /// <summary>
    /// The Conditions tab of the query editor: the query's condition groups (AND/OR, nested),
    /// built from the edited query, or one empty group for a new query. The current conditions
    /// are read back as an expression term, for running and for saving.
    /// </summary>
    public class ConditionsBaseTab : UserControl
    {
        private readonly QueryEditorData editorData;
        private readonly QueryEditorController controller;
        private readonly ScrollViewer scroller = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };
        private Subconditions rootConditions;

        /// <summary>For controls built on this tab without editor data (the tab stays empty).</summary>
        protected ConditionsBaseTab()
        {
        }

        public ConditionsBaseTab(QueryEditorData editorData, QueryEditorController controller)
        {
            this.editorData = editorData;
            this.controller = controller;
            Content = scroller;
        }

        /// <summary>
        /// Builds the condition groups from the editor data: the edited query's expression (whose
        /// attribute presentations the controller has fetched in order), or one empty group.
        /// </summary>
        public void UpdateTabView()
        {
            if (editorData == null)
            {
                return;
            }
            TermDTO expression = editorData.EditQueryDto != null ? editorData.EditQueryDto.Expression : null;
            if (expression != null)
            {
                int presentationIndex = 0;
                rootConditions = new Subconditions(editorData, expression, ref presentationIndex, controller);
            }
            else
            {
                rootConditions = new Subconditions(editorData, controller);
            }
            scroller.Content = rootConditions;
        }

        /// <summary>The conditions as they are now (null before the tab is shown).</summary>
        public Term GetCurrentExpression()
        {
            return rootConditions != null ? rootConditions.returntermexp() : null;
        }

        /// <summary>The conditions to save with the query.</summary>
        public Term GetSaveExpression()
        {
            return GetCurrentExpression();
        }
    }
}
