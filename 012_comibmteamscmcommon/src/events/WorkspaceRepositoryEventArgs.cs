/*
 * Event data carrying only the repository that a workspace event concerns.
 */
using System;
using com.ibm.team.repository.common;

namespace com.ibm.team.scm.common.events
{
	public class WorkspaceRepositoryEventArgs : EventArgs
	{
        public readonly ITeamRepository repository;

        public WorkspaceRepositoryEventArgs(ITeamRepository repository)
		{
            this.repository = repository;
		}
	}
}
