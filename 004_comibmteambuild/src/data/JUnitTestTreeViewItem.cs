using com.ibm.team.build.util;
using com.ibm.team.foundation.ui;

namespace com.ibm.team.build.data
{
    /// <summary>
    /// A node of the tests tree: a component, a test suite contribution, a test class or a test
    /// case, with its counts of errors and failures. A failing test case also holds the text of
    /// its failure or error.
    /// </summary>
    public class JUnitTestTreeViewItem : TreeItem
    {
        public JUnitTestTreeViewItem(string name, JUnitTestItemType type, long errorCount, long failureCount, object handle)
            : base(name, BuildImageCollection.GetImageUri(errorCount > 0 || failureCount > 0 ? BuildImageCollection.JUNIT_ERROR_ICON : BuildImageCollection.JUNIT_OK_ICON), null, handle)
        {
            TestItemType = type;
            ErrorCount = errorCount;
            FailureCount = failureCount;
        }

        public JUnitTestItemType TestItemType { get; private set; }

        public long ErrorCount { get; private set; }

        public long FailureCount { get; private set; }

        public string ContentString { get; set; }
    }
}
