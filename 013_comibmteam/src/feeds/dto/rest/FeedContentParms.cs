using com.ibm.team.foundation.dtos;

namespace com.ibm.team.feeds.dto.rest
{
    /// <summary>
    /// The build events of the repository as the user sees them: provider "build".
    /// </summary>
    public class ParmsGetContentForBuildFeed : IParameterWrapper
    {
        public string provider;
        public string user;
    }

    /// <summary>
    /// The work item events of the repository as the user sees them: item type "WorkItem".
    /// </summary>
    public class ParmsGetContentForWorkitemFeed : IParameterWrapper
    {
        public string itemType;
        public string user;
    }

    /// <summary>
    /// The events of a project area (its name and id) or of a team area: provider "team".
    /// </summary>
    public class ParmsGetContentForTeamFeed : IParameterWrapper
    {
        public string provider;
        public string project_area;
        public string project_area_id;
        public string team_area;
        public string user;
    }

    /// <summary>
    /// Any other feed, by its full URL.
    /// </summary>
    public class ParmsGetContentFromUrl : IParameterWrapper
    {
        public string url;
    }
}
