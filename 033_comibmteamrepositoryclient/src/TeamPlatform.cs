using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;

namespace com.ibm.team.repository.client
{
	/// <summary>
	/// Static entry point to the shared client-side singletons.
	/// </summary>
	public class TeamPlatform
	{
		/// <summary>
		/// Returns the platform singleton TeamRepositoryClient.
		/// </summary>
		/// <returns>the service object. Should never return null.</returns> 
		public static ITeamRepositoryClient GetTeamRepositoryClient()
		{
			// Every caller shares this one client, so its repository list and preferences are
			// process-wide.
			return TeamRepositoryClient.DefaultInstance;
		}

		/// <summary>
		/// Returns the platform singleton TeamRepositoryEventMediator.
		/// </summary>
		/// <returns>the service object. Should never return null.</returns> 
		public static ITeamRepositoryEventMediator GetTeamRepositoryEventMediator()
		{
			// Shared mediator instance, so listeners registered through it see events from the
			// whole process.
			return TeamRepositoryEventMediator.DefaultInstance;
		}
	}
}
