/*
 * Numbers four tree item kinds, 0 to 3, from component down to test case.
 */
namespace com.ibm.team.build.data
{
    public enum JUnitTestTreeViewItemType
    {
        JUNITTEST_COMPONENT = 0,
        JUNITTEST_CONTRIBUTION = 1,
        JUNITTEST_TESTCLASS = 2,
        JUNITTEST_TESTCASE = 3, 
    }
}
