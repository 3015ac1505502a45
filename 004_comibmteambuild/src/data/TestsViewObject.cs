using System.Collections.Generic;
using com.ibm.team.build.client.wrappers.tests;

namespace com.ibm.team.build.data
{
    /// <summary>
    /// The JUnit results of a build result, by component.
    /// </summary>
    public class TestsViewObject
    {
        public TestsViewObject(List<JUnitTestComponentWrapper> componentWrappers)
        {
            ComponentWrappers = componentWrappers;
        }

        public List<JUnitTestComponentWrapper> ComponentWrappers { get; private set; }

        /// <summary>
        /// Whether a component has failing or erroneous tests.
        /// </summary>
        public bool HasErrorItems()
        {
            foreach (JUnitTestComponentWrapper component in ComponentWrappers)
            {
                if (component.ErrorCount > 0 || component.FailureCount > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
