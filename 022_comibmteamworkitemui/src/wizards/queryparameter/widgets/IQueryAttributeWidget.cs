/*
 * A query parameter widget gives its parameter name and returns its selected variables as DTOs and
 * its selected values as strings.
 */
using System.Collections.Generic;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    public interface IQueryAttributeWidget
    {
        string ParameterName
        {
            get;
        }

        List<VariableDTO> UpdateSelectedVariables();

        List<string> UpdateSelectedValues();
    }
}
