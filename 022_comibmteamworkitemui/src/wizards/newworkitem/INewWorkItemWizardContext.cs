using System.Collections.Generic;
using com.ibm.team.process.common;
using com.ibm.team.workitem.ui.explorer.attributes;

namespace com.ibm.team.workitem.ui.wizards.newworkitem
{
    /// <summary>
    /// What the pages of the new work item wizard share: the project area and work item type
    /// chosen, the project area of the last use, and the project areas to choose from.
    /// </summary>
    public interface INewWorkItemWizardContext
    {
        ProjectAreaWorkingCopy ProjectArea { get; set; }

        WorkItemType Type { get; set; }

        ProjectAreaWorkingCopy LastProjectAreaUsed { get; set; }

        List<ProjectAreaWorkingCopy> AvailableProjectAreas { get; }
    }
}
