namespace com.ibm.team.repository.common {
    using System;

    /// <summary>
    /// Callbacks a repository uses during login to prompt the user, decide on retries and report
    /// failures.
    /// </summary>
    public interface ILoginHandler {
        /**
         * Returns true if more login attempts are allowed. Its the responsibility of the repository to decide if further
         * login attempts are to be made.
         */
	    bool ChallengeUser(ITeamRepository repository);
	
        /**
         * Returns both the message box response and repository specific retries check
         */
	    bool CheckForLoginRetries(ITeamRepository repository);
	
	    /**
         * Opens a user message box with an (hard coded) error message for the user to re-login later.
         */
	    void OnLoginError(ITeamRepository repository);
	
        /**
         * Validates that the container has proper authentication information before
         * trying to log in.
         */
	    bool ValidateUserAuthenticationInfo(ITeamRepository repository, out Exception exp);
    }
}
