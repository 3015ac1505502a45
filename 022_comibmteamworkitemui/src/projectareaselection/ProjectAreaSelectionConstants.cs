/*
 * Holds two template key strings for project area menu headers: one for sub items and one for the
 * selected sub item.
 */
namespace com.ibm.team.workitem.ui.projectareaselection
{
    public class ProjectAreaSelectionConstants
    {
        public const string PROJECT_AREA_TEMPLATE = "menuHeaderTemplateForSubItems";
        public const string PROJECT_AREA_SELECTED_TEMPLATE = "menuHeaderTemplateForSelectedSubItem";
    }
}
