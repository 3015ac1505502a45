/*
 * Carries the project area, the query DTO and whether the query is new. The item id, repository
 * and title are derived from these and never throw on missing parts: with no DTO, QueryItemId is
 * null and Title is an empty string, and Repository is null without a project area.
 */
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.query.rest.dto;

namespace com.ibm.team.workitem.ui.query.webui
{
    public class QueryWebEditorData
    {
        public ProjectAreaWorkingCopy ProjectArea { get; set; }
        public QueryDTO QueryDto { get; set; }
        public bool IsNewFlagOn { get; set; }
        public string QueryItemId
        {
            get
            {
                return this.QueryDto == null ? null : this.QueryDto.ItemId;
            }
        }
        public ITeamRepository Repository
        {
            get
            {
                return this.ProjectArea == null ? null : this.ProjectArea.Parent;
            }
        }
        public string Title
        {
            get
            {
                return this.QueryDto == null ? string.Empty : this.QueryDto.Name;
            }
        }
    }
}
