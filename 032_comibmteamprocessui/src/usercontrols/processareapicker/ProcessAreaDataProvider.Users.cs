/*
 * Fetches a team area from the server by its repository and item id, and turns each listed member
 * into a contributor working copy tied to that same repository.
 */
using System.Collections.Generic;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.@internal.common.rest;

namespace com.ibm.team.process.ui.usercontrols.processareapicker
{
    public partial class ProcessAreaDataProvider
    {
        /// <summary>
        /// The members of the team area, as the server lists them now.
        /// </summary>
        private List<ContributorWorkingCopy> GetUsersForTeamArea(TeamAreaWorkingCopy teamArea, IProgressMonitor monitor)
        {
            List<ContributorWorkingCopy> users = new List<ContributorWorkingCopy>();
            TeamAreaDTO dto = ProcessClient.DefaultInstance.GetTeamAreaByUUID(teamArea.Repository, teamArea.ItemId, monitor);
            // When the fetched area has no Members list, the method returns an empty list rather
            // than null, so callers can iterate the result without a check.
            if (dto.Members != null)
            {
                foreach (ContributorDTO member in dto.Members)
                {
                    // Each copy takes the member's item id but the team area's repository, so it
                    // points where the area does.
                    ContributorWorkingCopy user = new ContributorWorkingCopy(member.ItemId, teamArea.Repository);
                    user.Name = member.Name;
                    user.UserId = member.UserId;
                    user.EmailAddress = member.EmailAddress;
                    users.Add(user);
                }
            }
            return users;
        }
    }
}
