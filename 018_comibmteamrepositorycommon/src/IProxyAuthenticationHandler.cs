namespace com.ibm.team.repository.common {
    /// <summary>
    /// Prompts for proxy credentials when the proxy demands authentication.
    /// </summary>
    public interface IProxyAuthenticationHandler {
        /**
	    * Returns true if more login attempts are allowed.
	    * Its the responsibility of the repository to decide if further login attempts
	    * are to be made.
	    */
        bool ChallengeNetworkUser(ITeamRepository repository);
    }
}
