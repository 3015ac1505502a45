/*
 * Holds the state shared by every page of the query parameter wizard: the presentations, the
 * project area, a finished flag, and the expressions chosen so far, keyed by parameter name.
 */
using System;
using System.Collections.Generic;

using com.ibm.team.process.common;
using com.ibm.team.workitem.common.expression;

namespace com.ibm.team.workitem.ui.wizards.queryparameter {
    public class QueryParameterWizardData {

        private List<QueryAttributePresentation> attributePresentations;

	    private Dictionary<String, AttributeExpression> selectedValues;

	    public QueryParameterWizardData(ProjectAreaWorkingCopy projectArea, List<QueryAttributePresentation> presentations) {
		    selectedValues = new Dictionary<String, AttributeExpression>();
		    attributePresentations = presentations;
            ProjectArea = projectArea;
	    }

	    /// <summary>
	    /// Saving the same key again replaces the earlier expression. Revisiting a page therefore
	    /// overwrites its result rather than adding a duplicate. A null key throws from the
	    /// dictionary.
	    /// </summary>
	    public void AddToSelectedValues(String attributeId, AttributeExpression jvalue) {
		    if (selectedValues.ContainsKey(attributeId)) {
			    selectedValues[attributeId] = jvalue;
		    } else {
			    selectedValues.Add(attributeId, jvalue);
		    }
	    }

	    /// <summary>
	    /// Returns the live dictionary itself, so changes made by a caller change the wizard's
	    /// state.
	    /// </summary>
	    public Dictionary<String, AttributeExpression> GetSelectedValues() {
		    return selectedValues;
	    }

	    public List<QueryAttributePresentation> AttributePresentations {
            get {return attributePresentations;}
	    }

        /// <summary>
        /// Set to true by the page's Finish after the last selections are saved.
        /// </summary>
        public bool IsFinished { get; set; }

        public ProjectAreaWorkingCopy ProjectArea { get; private set; }
    }
}
