/*
 * Wraps a stream's Workspace DTO together with its parent team area or project area and its
 * repository, and keeps two derived display strings. The DTO setter builds DisplayName from
 * whichever parent is present, so the parents must be assigned before DTO. DisplayVisibility is
 * recomputed whenever StreamVisibility is assigned. GetProjectAreaOrTeamAreaForVisibility picks
 * the area name that a visibility scope points at.
 */
using com.ibm.team.process.common;
using System;
using com.ibm.team.repository.common;

namespace com.ibm.team.scm.common
{
    public class StreamWorkingCopy
    {
        private TeamAreaWorkingCopy teamArea;
        private ProjectAreaWorkingCopy projectArea;
        /// <summary>
        /// U+200E is the Unicode left-to-right mark. It is written between the space and the
        /// opening parenthesis of every DisplayName.
        /// </summary>
        private const char LRM = '\u200E';
        private Workspace streamDTOObject;
        /// <summary>
        /// Writing this public field directly leaves DisplayVisibility unchanged, because only the
        /// StreamVisibility setter refreshes it.
        /// </summary>
        public SourceArtifactVisibility streamVisibility;
        /// <summary>
        /// Value of the parent repository
        /// </summary>
        public ITeamRepository Repository { get; private set; }
        /// <summary>
        /// Value of the parent Team Area
        /// </summary>
        public TeamAreaWorkingCopy ParentTeamArea
        {
            get { return teamArea; }
            set { teamArea = value; }
        }

        /// <summary>
        /// Value of the parent Project Area
        /// </summary>
        public ProjectAreaWorkingCopy ParentProjectArea
        {
            get { return projectArea; }
            set { projectArea = value; }
        }

        /// <summary>
        /// DTO object of the Stream
        /// </summary>
        public Workspace DTO
        {
            get { return streamDTOObject; }
            set
            {
                streamDTOObject = value;
                // The team area takes precedence. For example, stream "Main" under team "Dev"
                // gives "Main", a space, the mark, then "(Dev)". Without a team area,
                // ParentProjectArea.DTO.Name is read instead, so ParentProjectArea must already be
                // set.
                if(ParentTeamArea != null)
                {
                    DisplayName = string.Format("{0} {2}({1})",DTO.Name,ParentTeamArea.Name,LRM );
                }
                else{
                    DisplayName = string.Format("{0} {2}({1})",DTO.Name, ParentProjectArea.DTO.Name,LRM);
                }
            }
        }

        /// <summary>
        /// The display name for the Stream
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// The visibility of the stream
        /// </summary>
        public SourceArtifactVisibility StreamVisibility
        {
            get
            {
                return streamVisibility;
            }
            set
            {
                streamVisibility = value;
                if (streamVisibility != null)
                    DisplayVisibility = VisibilityUtils.GetDisplayStringForVisibility(StreamVisibility.Visibility);
                else
                    DisplayVisibility = null;
            }
        }

        /// <summary>
        /// The display visibility
        /// </summary>
        public string DisplayVisibility { get; private set; }

        /// <summary>
        /// Constructor to create a StreamWorkingCopy
        /// </summary>
        /// <param name="teamArea">A working copy of the team area</param>
        /// <param name="dto">A parent Stream DTO</param>
        public StreamWorkingCopy(TeamAreaWorkingCopy teamArea, Workspace dto)
        {
            // The parents are assigned before DTO because the DTO setter reads them. The project
            // area and the repository are taken from the team area's parent chain.
            this.ParentTeamArea = teamArea;
            this.ParentProjectArea = teamArea.Parent;
            this.Repository = teamArea.Parent.Parent;
            this.DTO = dto;
            DisplayName = string.Format("{0} {2}({1})",DTO.Name,ParentTeamArea.Name,LRM);
        }

        public StreamWorkingCopy(ProjectAreaWorkingCopy projectArea, Workspace dto)
        {
            // With no team area, the DTO setter falls back to the project area's DTO name, so
            // ParentProjectArea has to be set first.
            this.ParentProjectArea = projectArea;
            this.Repository = projectArea.Parent;
            this.DTO = dto;
            DisplayName = string.Format("{0} {2}({1})",DTO.Name, ParentProjectArea.DTO.Name,LRM);
        }

        /// <summary>
        /// Returns the project area name for process-area-owned or contributor-owned project scope.
        /// Returns the team area name for team-area private scope, but only if a team area exists.
        /// Returns null in every other case, including when no visibility is set.
        /// </summary>
        public string GetProjectAreaOrTeamAreaForVisibility()
        {
            if (StreamVisibility != null)
            {
                if(StreamVisibility.Visibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE) || StreamVisibility.Visibility.Equals(VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE)){
                    return ParentProjectArea.DTO.Name;
                }
                else
                if (StreamVisibility.Visibility.Equals(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE))
                {
                    if(ParentTeamArea != null){
                        return ParentTeamArea.Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds DisplayName from the current parents and DTO name. The parent setters do not
        /// refresh it, so call this after changing them.
        /// </summary>
        public void UpdateDisplayName(){
            if(ParentTeamArea != null){
                DisplayName = string.Format("{0} {2}({1})",DTO.Name,ParentTeamArea.Name,LRM);
            }
            else{
                DisplayName = string.Format("{0} {2}({1})",DTO.Name, ParentProjectArea.DTO.Name,LRM);
            }
        }
    }
}
