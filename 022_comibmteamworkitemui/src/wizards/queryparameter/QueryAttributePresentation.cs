/*
 * Holds one query attribute for a wizard page: its expression and any variables. The id, type and
 * label go to DetailsAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.editors.presentation;

namespace com.ibm.team.workitem.ui.wizards.queryparameter {
    public class QueryAttributePresentation : DetailsAttribute
    {

        public ExpressionDTO AttributeExpressionDTO { get; private set; }

	    public List<VariableDTO> Variables { get; private set; }
	
	    public QueryAttributePresentation(String attributeId, String attributeType, String attributeLabel, ExpressionDTO expressionDto, VariableDTO[] variables) : base(attributeId, attributeType, attributeLabel) {
		    this.AttributeExpressionDTO = expressionDto;
		    // A null array and an empty array both leave Variables null, so readers must test for
		    // null, not for an empty list.
		    if (variables != null && variables.Length > 0) {
			    this.Variables = variables.ToList();
		    } else {
			    this.Variables = null;
		    }
	    }
    }
}
