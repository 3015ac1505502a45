/*
 * Six named levels, from REPOSITORY to ANY, as a plain enum.
 */
namespace com.ibm.team.feeds.model
{
	public enum Level 
	{
		REPOSITORY, PROJECT_AREA, TEAM_AREA, LOGIN, DEFAULT, ANY
	}
}
