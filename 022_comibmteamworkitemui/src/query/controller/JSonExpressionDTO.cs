/*
 * Carries one condition of a query expression: an attribute, an operator, its literal values and
 * any variables.
 */
using com.ibm.team.workitem.query.rest.dto;
using System;
using System.Collections.Generic;
using System.Web;

namespace com.ibm.team.workitem.ui.query.controller
{
    public class JsonExpressionDTO
    {
        public String Attribute { get; set; }
        public String Operator { get; set; }
        public List<String> Values { get; set; }
        public List<VariableDTO> Variables { get; set; }
    }
}
