/*
 * Declares two indexed sequences, each with its length, and a match test for a pair of their
 * elements.
 */
namespace com.ibm.team.foundation.core.quickdiff
{
    public interface ILCSInput
    {
        int length1();
        int length2();
        ILCSComparisonUnit get1(int i);
        ILCSComparisonUnit get2(int i);
        bool match(ILCSComparisonUnit e1, ILCSComparisonUnit e2);
    }
}
