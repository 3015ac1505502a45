namespace com.ibm.team.build.data
{
    /// <summary>
    /// Types of build tree view items.
    /// </summary>
    public enum BuildTreeItemType { BUILDS_FOLDER, BUILD_QUEUE, BUILD_ENGINES_FOLDER, BUILD_ENGINE, BUILD_DEFINITIONS_FOLDER, BUILD_DEFINITION };

    /// <summary>
    /// Types of compile tree view items.
    /// </summary>
    public enum CompileTreeViewItemType { COMPILE_COMPONENT, COMPILE_CONTRIBUTION, COMPILE_PACKAGE, COMPILE_SOURCE, COMPILE_PROBLEM };

    /// <summary>
    /// Types of problems.
    /// </summary>
    public enum ProblemType { Error, Warning };

    /// <summary>
    /// Types of JUnit Test tree view items.
    /// </summary>
    public enum JUnitTestItemType { JUNITTEST_COMPONENT, JUNITTEST_CONTRIBUTION, JUNITTEST_TESTCLASS, JUNITTEST_TESTCASE };
}
