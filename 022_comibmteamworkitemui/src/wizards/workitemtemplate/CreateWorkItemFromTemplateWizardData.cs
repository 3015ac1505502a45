/*
 * Holds the choices collected by the create-from-template wizard: a fixed project area, the chosen
 * template, candidate target and category lists, and the selected category and iteration.
 */
using System.Linq;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.process.common;


namespace com.ibm.team.workitem.ui.wizards.workitemtemplate
{
    /// <summary>
    /// Wizard Data for creating work items from work item templates
    /// </summary>
    public class CreateWorkItemFromTemplateWizardData
    {
        public ProjectAreaWorkingCopy ProjectArea { get; private set; }
        public CreateWorkItemFromTemplateWizardData(ProjectAreaWorkingCopy projectArea)
        {
            ProjectArea = projectArea;
        }

        public WorkItemTemplateDTO TemplateDto { get; set; }
        public UIItemDTO[] TargetList { get; set; }
        public UIItemDTO[] CategoryList { get; set; }
        /// <summary>
        /// Either selection may be null; the controller turns only the non-null ones into
        /// "category" and "target" query variables.
        /// </summary>
        public UIItemDTO SelectedCategory { get; set; }
        public UIItemDTO SelectedIteration { get; set; }
    }
}
