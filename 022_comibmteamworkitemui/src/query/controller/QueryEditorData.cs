/*
 * Holds the state shared by the query editor controller and its tabs: the project area, the saved
 * and editable query, the attribute tree, and the lists of presentations and queryable values
 * filled during the fetch.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.rest.dto;

namespace com.ibm.team.workitem.ui.query.controller
{
    /// <summary>
    /// Data around which the workitem query editor is rendered.
    /// </summary>
    public class QueryEditorData
    {
        /// <summary>
        /// Filled in step with Presentationlist: entry i holds the queryable values for
        /// presentation i.
        /// </summary>
        public List<UIItemSetDTO> Uiitemsetdto = new List<UIItemSetDTO>();
        public List<PresentationDTO> Presentationlist = new List<PresentationDTO>();
        public List <UIItemSetDTO> Allvals = new List <UIItemSetDTO> ();
        public List<string> Columnids = new List<string>();
        public List<string> Sortcolumns = new List<string>();
        public ProjectAreaWorkingCopy ProjectArea { get; set; }
        public QueryDTO QueryDto { get; set; }
        public EditableQueryDTO EditQueryDto { get; set; }
        public TreeDTO TreeDto { get; set; }
        /// <summary>
        /// Holds only the most recently fetched presentation; Presentationlist has all of them.
        /// </summary>
        public PresentationDTO PresentationDto { get; set; }
        /// <summary>
        /// Chooses the run path: when true the query is opened by its saved definition instead of
        /// being posted as JSON.
        /// </summary>
        public bool HasParameterValues { get; set; }
      
    }
}
