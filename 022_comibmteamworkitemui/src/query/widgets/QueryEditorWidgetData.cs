namespace com.ibm.team.workitem.ui.query.widgets
{
    using com.ibm.team.workitem.query.rest.dto;
    using com.ibm.team.workitem.rest.dto;

    /// <summary>
    /// The Query Editor Widget Data.
    /// </summary>
    public class QueryEditorWidgetData
    {
        /// <summary>
        /// Gets or sets the Presentation Dto.
        /// </summary>
        public PresentationDTO PresentationDto { get; set; }

        /// <summary>
        /// Gets or sets the Queryable value.
        /// </summary>
        public UIItemSetDTO QueryableValues { get; set; }
    }
}
