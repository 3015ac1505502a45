using System;
using System.Collections.Generic;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.common
{
    /// <summary>
    /// Whether a project area is ready for use, or was created but its process is not
    /// initialized yet.
    /// </summary>
    public enum ProjectAreaState
    {
        LIVE,
        PARTIALLY_CREATED
    }

    /// <summary>
    /// A project area of a connected repository as the client works with it: the server's DTO,
    /// the repository it lives in (Parent) and its top-level team areas, which the caller that
    /// reads the team area hierarchy fills in place.
    /// </summary>
    public class ProjectAreaWorkingCopy
    {
        // Keeps a right-to-left project area name from taking the brackets of the repository name.
        private const char LRM = '\u200E';

        /// <summary>
        /// The team areas directly under the project area.
        /// </summary>
        public readonly List<TeamAreaWorkingCopy> teamAreas = new List<TeamAreaWorkingCopy>();

        public ProjectAreaWorkingCopy(ITeamRepository parent, ProjectAreaDTO dto, ProjectAreaState state)
        {
            Parent = parent;
            DTO = dto;
            State = state;
            RepositoryNameChanged();
        }

        public ITeamRepository Parent { get; private set; }

        public ProjectAreaDTO DTO { get; private set; }

        public ProjectAreaState State { get; private set; }

        /// <summary>
        /// The project area's name followed by the short name of its repository (its name, or its
        /// URI when it has none), e.g. "JUnit Project (My Server)".
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Rebuilds DisplayName after the repository was renamed.
        /// </summary>
        public void RepositoryNameChanged()
        {
            DisplayName = string.Format("{0} {2}({1})", DTO.Name, Parent.ConnectionInfo.ShortName, LRM);
        }
    }

    /// <summary>
    /// A team area of a project area, with the team areas below it.
    /// </summary>
    public class TeamAreaWorkingCopy
    {
        private readonly List<TeamAreaWorkingCopy> children = new List<TeamAreaWorkingCopy>();

        public TeamAreaWorkingCopy(ProjectAreaWorkingCopy parent, string itemId, string name)
        {
            Parent = parent;
            ItemId = itemId;
            Name = name;
        }

        /// <summary>
        /// The project area the team area belongs to.
        /// </summary>
        public ProjectAreaWorkingCopy Parent { get; private set; }

        public string ItemId { get; private set; }

        public string Name { get; private set; }

        public ITeamRepository Repository
        {
            get { return Parent.Parent; }
        }

        /// <summary>
        /// The team areas directly below this one, filled in place.
        /// </summary>
        public List<TeamAreaWorkingCopy> Children
        {
            get { return children; }
        }
    }

    /// <summary>
    /// A project or team area named only by its item id and kind, for queries that fill in its
    /// details (Name).
    /// </summary>
    public class ProcessAreaWorkingCopy
    {
        /// <summary>
        /// The kinds of process area, as the repository names their item types.
        /// </summary>
        public const string PROJECT_AREA = "com.ibm.team.process.ProjectArea";
        public const string TEAM_AREA = "com.ibm.team.process.TeamArea";

        public ProcessAreaWorkingCopy(string itemId, ITeamRepository repository, string processAreaType)
        {
            ItemId = itemId;
            Repository = repository;
            ProcessAreaType = processAreaType;
        }

        public string ItemId { get; private set; }

        public ITeamRepository Repository { get; private set; }

        /// <summary>
        /// PROJECT_AREA or TEAM_AREA.
        /// </summary>
        public string ProcessAreaType { get; private set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A user of a repository as the client works with it. Only the item id and repository are
    /// fixed; the details are filled in from the server or the contributor cache.
    /// </summary>
    public class ContributorWorkingCopy
    {
        private readonly List<ProcessAreaWorkingCopy> processAreas = new List<ProcessAreaWorkingCopy>();

        public ContributorWorkingCopy(string itemId, ITeamRepository repository)
        {
            ItemId = itemId;
            Repository = repository;
        }

        public string ItemId { get; private set; }

        public ITeamRepository Repository { get; private set; }

        public string Name { get; set; }

        /// <summary>
        /// The id the user logs in with.
        /// </summary>
        public string UserId { get; set; }

        public string EmailAddress { get; set; }

        /// <summary>
        /// The project and team areas the user is a member of, filled in place.
        /// </summary>
        public List<ProcessAreaWorkingCopy> ProcessAreas
        {
            get { return processAreas; }
        }
    }
}
