/*
 * Declares a comparison unit that can test whether its text matches another unit's.
 */
namespace com.ibm.team.foundation.core.quickdiff
{
    public interface ILCSComparisonUnit
    {
        bool sameText(ILCSComparisonUnit e);
    }
}
