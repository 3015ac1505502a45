/*
 * Declares an empty class with no members or behavior.
 */
namespace com.ibm.team.scm.common.wrappers
{
    public class OslcLinkDataInChangeet
    {
    }
}
