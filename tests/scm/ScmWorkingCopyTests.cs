/*
 * Checks the display names and visibility lookups of the working copies behind the workspace,
 * stream, component and flow target editors, and of the wrappers that name baselines, change sets
 * and folders. The Scm helper builds a repository connection with a reserved, unresolvable host
 * and a live project area, and never logs in, so the names come from local data only. Display
 * names end in a parenthesized suffix that follows a space and the left-to-right mark. Several
 * tests change an owner, name, parent or repository name and then check that the name is rebuilt.
 */
using System.Collections.Generic;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.process.common;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;
using Xunit;

namespace Tests.scm
{
    internal static class Scm
    {
        /// <summary>
        /// The left-to-right mark that display names place between the space and the opening
        /// parenthesis of a suffix; expected strings must include it to match.
        /// </summary>
        internal const char LRM = '\u200E';

        /// <summary>
        /// The Name given here is what project area names show in their suffix, as
        /// ProjectAreaNameFollowsRepositoryRename checks.
        /// </summary>
        internal static ITeamRepository Repository(string name)
        {
            TeamRepositoryConnectionInfo info = new TeamRepositoryConnectionInfo();
            info.RepositoryURI = "https://scm.invalid/ccm/";
            info.Name = name;
            return new TeamRepository(info, null);
        }

        /// <summary>
        /// Every project area made here has item id _pa, the same id the visibility checks pass for
        /// project scope.
        /// </summary>
        internal static ProjectAreaWorkingCopy ProjectArea(ITeamRepository repository, string name)
        {
            return new ProjectAreaWorkingCopy(repository, new ProjectAreaDTO { ItemId = "_pa", Name = name }, ProjectAreaState.LIVE);
        }
    }

    /// <summary>
    /// The working copies the workspace, stream, component and flow target editors edit, and the
    /// names they show.
    /// </summary>
    public class ScmWorkingCopyTests
    {
        [Fact]
        public void ComponentNamesFollowBaselineOwnerRenameAndVisibility()
        {
            ITeamRepository repo = Scm.Repository("Prod");
            // This constructor takes a baseline id and name, so the display suffix is "(12:
            // Release)", built from id 12 and name Release, while the access name uses the
            // visibility label "(Public)" instead.
            ComponentWorkingCopy baselined = new ComponentWorkingCopy("_c1", "Core", new Workspace { ItemId = "_ws", Name = "WS" }, repo,
                "_u", 12, "Release", new SourceArtifactVisibility(VisibilityData.PUBLIC_SCOPE, null));
            Assert.Equal("Core " + Scm.LRM + "(12: Release)", baselined.DisplayName);
            Assert.Equal("Core " + Scm.LRM + "(Public)", baselined.DisplayNameWithAccess);

            // The new owner and the rename must both be picked up: the long name adds the owner's
            // name in its own parentheses after the baseline suffix.
            baselined.Owner = new ComponentOwnerWorkingCopy("_u", "Alice");
            baselined.SetName("Kernel");
            Assert.Equal("Kernel " + Scm.LRM + "(12: Release)", baselined.DisplayName);
            Assert.Equal("Kernel " + Scm.LRM + "(12: Release) (Alice)", baselined.LongDisplayName);

            ComponentOwnerWorkingCopy team = new ComponentOwnerWorkingCopy("_t", "Team A", "com.ibm.team.process.TeamArea");
            team.OptionalProjectAreaName = "Project X";
            // A component with no baseline shows its bare name even in the long form; the third
            // owner argument makes this owner a team area.
            ComponentWorkingCopy owned = new ComponentWorkingCopy(repo, "_c2", "UI", new SourceArtifactVisibility(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE, null), team);
            Assert.Equal("UI", owned.LongDisplayName);
            // Under team-area-private visibility the owning team is reported; after the switch to
            // project scope with id _pa, the owner's OptionalProjectAreaName is reported instead.
            Assert.Equal("Team A", owned.GetProjectAreaOrTeamAreaForVisibility());
            owned.SetVisibility(new SourceArtifactVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE, "_pa"));
            Assert.Equal("Project X", owned.GetProjectAreaOrTeamAreaForVisibility());
            Assert.Equal("UI " + Scm.LRM + "(Project)", owned.DisplayNameWithAccess);
            Assert.Equal("_pa", owned.ProjectAreaIdForVisibility);
        }

        [Fact]
        public void StreamShowsItsOwningTeamOrProjectArea()
        {
            ITeamRepository repo = Scm.Repository("Prod");
            ProjectAreaWorkingCopy projectArea = Scm.ProjectArea(repo, "Project X");
            // The stream is owned by a team area inside the project area, and it reaches the
            // repository through that chain, as the Assert.Same check shows.
            TeamAreaWorkingCopy team = new TeamAreaWorkingCopy(projectArea, "_t", "Team A");
            Workspace dto = new Workspace { ItemId = "_s", Name = "Main", Stream = true };

            StreamWorkingCopy stream = new StreamWorkingCopy(team, dto);
            Assert.Same(repo, stream.Repository);
            Assert.Equal("Main " + Scm.LRM + "(Team A)", stream.DisplayName);
            stream.StreamVisibility = new SourceArtifactVisibility(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE, null);
            Assert.Equal("Team A", stream.GetProjectAreaOrTeamAreaForVisibility());
            Assert.Equal("Team Area", stream.DisplayVisibility);

            // After the parent team is cleared, UpdateDisplayName is called explicitly before the
            // name shows the project area.
            stream.ParentTeamArea = null;
            stream.UpdateDisplayName();
            Assert.Equal("Main " + Scm.LRM + "(Project X)", stream.DisplayName);
            // With no team and team-private visibility there is no area to report, so the result
            // is null; contributor-owned project scope with _pa then yields the project area name.
            Assert.Null(stream.GetProjectAreaOrTeamAreaForVisibility());
            stream.StreamVisibility = new SourceArtifactVisibility(VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE, "_pa");
            Assert.Equal("Project X", stream.GetProjectAreaOrTeamAreaForVisibility());
            stream.StreamVisibility = null;
            // No visibility means no label at all, not an empty string.
            Assert.Null(stream.DisplayVisibility);
        }

        [Fact]
        public void ProjectAreaNameFollowsRepositoryRename()
        {
            ITeamRepository repo = Scm.Repository("Prod");
            ProjectAreaWorkingCopy projectArea = Scm.ProjectArea(repo, "Project X");
            Assert.Equal("Project X " + Scm.LRM + "(Prod)", projectArea.DisplayName);
            repo.ConnectionInfo.Name = "Production";
            // Renaming the connection does not change the project area's name by itself;
            // RepositoryNameChanged has to be called to rebuild it.
            projectArea.RepositoryNameChanged();
            Assert.Equal("Project X " + Scm.LRM + "(Production)", projectArea.DisplayName);
        }

        [Fact]
        public void FlowTargetLabelCarriesItsMarkers()
        {
            // Arguments are default flow true and current flow false. Each marker keeps its slot
            // even when it is absent: "Main", an empty scoped slot, "Default Flow" and an empty
            // current slot give "Main  Default Flow ".
            FlowTargetWorkingCopy target = new FlowTargetWorkingCopy("https://scm.invalid/ccm/", "_s", "Main", "_ws", true, false);
            Assert.Equal("Main  Default Flow ", target.DisplayName);
            target.CurrentFlow = true;
            // Adding any scoped component id turns on the Scoped Flow marker, and CurrentFlow
            // fills the last slot, so all three markers show.
            target.ScopedComponentItemIds.Add("_c1");
            Assert.Equal("Main Scoped Flow Default Flow Current Flow", target.DisplayName);
        }

        [Fact]
        public void WrappersNameBaselinesAndChangeSetsFromTheirDtos()
        {
            ComponentWrapper component = new ComponentWrapper(new WorkspaceWrapper("https://scm.invalid/ccm", "_ws", "WS", null, null, false), "_c1", "Core", null);
            // The composite name is the numeric id, a colon and the name, with the id taken from
            // either a sync DTO or a plain baseline DTO; with no DTO it is the name alone.
            Assert.Equal("7:Release", new BaselineWrapper(component, null, "_b", "Release", null, new BaselineSyncDTO { BaselineId = 7 }).CompositeName);
            Assert.Equal("3:Beta", new BaselineWrapper(component, null, "_b", "Beta", null, new BaselineDTO { Id = 3 }).CompositeName);
            Assert.Equal("Plain", new BaselineWrapper(component, null, "_b", "Plain", null, null).CompositeName);

            ChangeSetWrapper changeSet = new ChangeSetWrapper(component, "_cs", "fix", null, null, null, null, WrapperContext.CHANGESET_OUTGOING, null);
            // The URI is built from the repository URL, a resource path with the change set's item
            // type and id, and the workspace id as a query parameter.
            Assert.Equal("https://scm.invalid/ccm/resource/itemOid/com.ibm.team.scm.ChangeSet/_cs?workspace=_ws", changeSet.GetWebURI());

            // A folder takes its relative path from a local change's Path or from a change's
            // PathHint, depending on which DTO it is given.
            Assert.Equal("src/a", new FolderWrapper(component, "_f", null, new LocalChangeSyncDTO { Path = "src/a" }).RelativePath);
            Assert.Equal("src/b", new FolderWrapper(component, "_f", null, new ChangeSyncDTO { PathHint = "src/b" }).RelativePath);
        }
    }

    /// <summary>
    /// The visibility keys and the labels the editors show for them.
    /// </summary>
    public class VisibilityTests
    {
        [Fact]
        public void EachVisibilityKeyHasItsLabel()
        {
            // Each of the five scope keys maps to a fixed label: contributor-owned project scope
            // reads Scoped, and process-area-owned project scope reads Project.
            Assert.Equal("Public", VisibilityUtils.GetDisplayStringForVisibility(VisibilityData.PUBLIC_SCOPE));
            Assert.Equal("Private", VisibilityUtils.GetDisplayStringForVisibility(VisibilityData.PRIVATE_SCOPE));
            Assert.Equal("Team Area", VisibilityUtils.GetDisplayStringForVisibility(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE));
            Assert.Equal("Scoped", VisibilityUtils.GetDisplayStringForVisibility(VisibilityData.CONTRIBUTOR_OWNED_PROJECT_SCOPE));
            Assert.Equal("Project", VisibilityUtils.GetDisplayStringForVisibility(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE));
            // A string that is not one of the keys gives null, not a fallback label.
            Assert.Null(VisibilityUtils.GetDisplayStringForVisibility("Public_Scope"));

            WorkspaceWorkingCopy workspace = new WorkspaceWorkingCopy(Scm.Repository("Prod"), new Workspace { ItemId = "_ws" });
            // A workspace's DisplayVisibility uses the same labels, and null visibility gives
            // null.
            workspace.WorkspaceVisibility = new SourceArtifactVisibility(VisibilityData.PRIVATE_SCOPE, null);
            Assert.Equal("Private", workspace.DisplayVisibility);
            workspace.WorkspaceVisibility = null;
            Assert.Null(workspace.DisplayVisibility);
        }
    }
}
