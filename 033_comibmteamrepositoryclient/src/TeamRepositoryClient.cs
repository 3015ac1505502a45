using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;

namespace com.ibm.team.repository.client
{
	/// <summary>
	/// Team Repository Client interface provides client side caching of back end
	/// TeamRepository repository connection data items.
	/// </summary>
	public interface ITeamRepositoryClient
	{
		/// <summary>
		/// Creates a new TeamRepository repository connection.
		/// </summary>
		/// <param name="connectionInfo">- connection information of TeamRepository</param>
		/// <returns>the ITeamRepository handle.</returns> 
		ITeamRepository CreateNewRepositoryConnection(TeamRepositoryConnectionInfo connectionInfo);

		/// <summary>
		/// Fetches the team repository POJO given the repository URI.
		/// </summary>
		/// <param name="repositoryURI">- repository URI, example: <code>http://localhost:9080/jazz</code></param>
		/// <returns>the ITeamRepository handle.</returns> 
		ITeamRepository GetTeamRepository(String repositoryURI);

		/// <summary>
		/// Given an identifier for a Team Repository artifact, try to determine if 
		/// that artifact belongs to one of the existing TRC managed repositories.
		/// If so, return the Team Repository that contains the artifact. 
		/// </summary>
		/// <param name="artifactUri">the URI of a Team Repository artifact.</param>
		/// <param name="repository">the Team Repository that contains the artifact.</param>
		/// <returns><tt>true</tt>if the artifact belogns to a Team Repository managed by TRC.
		/// <tt>false</tt> otherwise.</returns>
		bool DoesArtifactBelongToaManagedRepository(string artifactUri, out ITeamRepository repository);

		/// <summary>
		/// Fetches the team repository POJO given the repository URI.
		/// </summary>
		/// <param name="repositoryURI">- repository URI, example <code>http://localhost:9080/jazz</code></param>
		/// <param name="flags">- to create a non-shared model or a shared model.</param>
		/// <returns>the ITeamRepository handle.</returns> 
		ITeamRepository GetTeamRepository(String repositoryURI, int flags);

		/// <summary>
		/// Fetches the team repository POJO given the repository Id.
		/// </summary>
		/// <param name="repositoryId">- repository Id</param>
		/// <returns>the ITeamRepository handle.</returns> 
		ITeamRepository GetTeamRepositoryById(String repositoryId);

		/// <summary>
		/// Adds a TeamRepository connection to the repository list managed by TeamRepositoryClient
		/// </summary>
		/// <param name="repository">TeamRepository instance</param>
		void AddTeamRepository(ITeamRepository repository);

		/// <summary>
		/// Removes a TeamRepository connection from the repository list managed by TeamRepositoryClient
		/// </summary>
		/// <param name="repository">TeamRepository instance</param>
		void RemoveTeamRepository(ITeamRepository repository);

		/// <summary>
		/// Fetches the current logged in contributor.
		/// </summary>
		/// <param name="repository">- the ITeamRepository instance</param>
		/// <returns>the contributor Object.</returns> 
		Contributor GetCurrentLoggedInContributor(ITeamRepository repository);

		/// <summary>
		/// Updates the connection characteristics of the TeamRepository
		/// </summary>
		/// <param name="repository">- existing TeamRepository instance</param>
		/// <param name="newConnectionInfo">- new connection information</param>
		void ChangeTeamRepositoryProperties(ITeamRepository repository, TeamRepositoryConnectionInfo newConnectionInfo);

		/// <summary>
		/// Fetches an array of all connected team repositories.
		/// </summary>
		/// <returns>an array of {@link ITeamRepository} objects. Should not return null.</returns>
		ITeamRepository[] GetTeamRepositories();

		/// <summary>
		/// Fetches an array of all connected team repositories.
		/// </summary>
		/// <returns>an array of {@link ITeamRepository} objects. Should not return null.</returns>
		ITeamRepository[] GetConnectedTeamRepositories();

		/// <summary>
		/// Returns license information for the server hosting the repository.
		/// </summary>
		/// <param name="repository">the TeamRepository for which we want license info.</param>
		/// <param name="monitor">a {@link IProgressMonitor} object.</param>
		/// <returns>a LicensesInfo2 {@link LicensesInfo2} object.</returns>
		LicensesInfo2DTO GetServerLicenseInfo(ITeamRepository repository, IProgressMonitor monitor);

		/// <summary>
		/// Returns the licenses that are currently assigned to a user.
		/// </summary>
		/// <param name="repository">the TeamRepository we are connected to.</param>
		/// <param name="monitor">a {@link IProgressMonitor} object.</param>
		/// <returns>an array of ContributorLicenseTypeDTO {@link ContributorLicenseTypeDTO} object.</returns>
		ContributorLicenseTypeDTO[] GetAssignedUserLicenses(ITeamRepository repository, IProgressMonitor monitor);

		/// <summary>
		/// Returns the ServerInformation for the server hosting the repository.
		/// </summary>
		/// <param name="repository">the TeamRepository containing the artifact.</param>
		/// <param name="monitor">a {@link IProgressMonitor} object.</param>
		/// <returns>a ServerInformation {@link ServerInformation} object.</returns>
		ServerInformation GetServerInformation(ITeamRepository repository, IProgressMonitor monitor);

		/// <summary>
		/// Terminates leases (if any) on a given repository.
		/// </summary>
		/// <param name="repository"> the team repository to disconnect and terminate leases on.</param>
		void TerminateLeases(ITeamRepository repository);

		/// <summary>
		/// Persists the connection's current settings, including encrypted secrets when saving them
		/// is enabled.
		/// </summary>
		void StoreTeamRepositoryPreferences(ITeamRepository repository);
	}

	/// <summary>
	/// Repository flags.
	/// </summary>
	public static class RepositoryFlags
	{
		/// <summary>
		///  Default flag.
		/// </summary>
		public const int DEFAULT = 0;

		/// <summary>
		/// Flag for the new copy of Repository.
		/// </summary>
		public const int UNSHARED = 1;

		/// <summary>
		/// Flag for the existing shared copy of the Repository.
		/// </summary>
		public const int EXISTING_SHARED = 2;

		/// <summary>
		/// Flag for no creation
		/// </summary>
		public const int NO_CREATE = 4;
	}
}
