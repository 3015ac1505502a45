/*
 * Six item kinds, from WORKITEM to NONE, as a plain enum.
 */
namespace com.ibm.team.feeds.model
{
	public enum NewsItemType 
	{
		WORKITEM, BUILD, CHANGESET, NEWSITEM, FRAME, NONE 
	}
}
