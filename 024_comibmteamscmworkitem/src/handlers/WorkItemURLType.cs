/*
 * Declares an internal two-member enum: BROWSER has default value zero, ITEMID one.
 */
namespace com.ibm.team.scm.workitem.handlers
{	
    internal enum WorkItemURLType
    {
	    BROWSER,
	    ITEMID
	}
}
