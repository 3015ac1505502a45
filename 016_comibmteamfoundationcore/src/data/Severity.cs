/*
 * Defines three severity levels: error, warning and success.
 */
namespace com.ibm.team.foundation.core.data
{
    public enum Severity
    {
        ERROR,
        WARNING,
        SUCCESS
    }
}
