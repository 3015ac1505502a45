/*
 * Records one component's owner change: the old owner id and the new owner as a contributor, team
 * area or project area. Nothing here limits the new owner to one of the three.
 */
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.common;

namespace com.ibm.team.scm.common.editors
{
    public class ComponentOwnerChange
    {
        public ComponentWorkingCopy Component { get; set; }
        public string OldOwnerId { get; set; }
        public ContributorDTO OwningContributor { get; set; }
        public TeamAreaWorkingCopy OwningTeamArea { get; set; }
        public ProjectAreaWorkingCopy OwningProjectArea { get; set; }
    }
}
