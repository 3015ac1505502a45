/*
 * Holds a component name, a list of item ids and test, error and failure counts.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.build.common.model;
using com.ibm.team.foundation.core.wrappers;


namespace com.ibm.team.build.client.wrappers.tests
{
   public class JUnitTestComponentWrapper
    {
       public List<String> ItemIds;
       public String ComponentName;
       public long ErrorCount;
       public long FailureCount;
       public long TestCount;

        /// <summary>
        /// Counts arrive as test, error, failure, a different order from the class and contribution
        /// wrappers, and the id list is kept by reference.
        /// </summary>
        public JUnitTestComponentWrapper(List<String> itemIds,
                String componentName, long testCount, long errorCount,
                long failureCount)
        {
           
            this.ItemIds = itemIds;
            this.ComponentName = componentName;
            this.ErrorCount = errorCount;
            this.FailureCount = failureCount;
            this.TestCount = testCount;
        }

    }
}
