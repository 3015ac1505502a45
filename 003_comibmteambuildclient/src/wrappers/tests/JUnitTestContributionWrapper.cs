/*
 * Describes one JUnit test suite contribution with its item id, name, label, test, failure and
 * error counts, error content and the item ids of its test classes.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.build.common.model;
using com.ibm.team.foundation.core.wrappers;

namespace com.ibm.team.build.client.wrappers.tests
{
    /// <summary>
    /// wrapper class for JUnit Test suite contributions
    /// </summary>
   public class JUnitTestContributionWrapper
   {
       public string ItemId;
        public string TestContributionName;
        public string TestContributionLabel;
        public long ErrorCount;
        public long FailureCount;
        public long TestCount;
        public string ErrorContentString;
        public List<String> JUnitTestClassItemIds;

        public JUnitTestContributionWrapper(
                String itemid, String name, String label, long
                testCount, long failureCount, long errorCount,
                    String errorContentString, List<String> jUnitTestClassItemIds)
        {
            this.ItemId = itemid;
            this.TestContributionName = name;
            // A null label becomes an empty string, but a null name or error content is kept as
            // null.
            this.TestContributionLabel = (label != null) ? label : string.Empty;
            this.ErrorCount = errorCount;
            this.FailureCount = failureCount;
            this.TestCount = testCount;
            this.ErrorContentString = errorContentString;
            // The class id list is stored by reference, not copied.
            this.JUnitTestClassItemIds=jUnitTestClassItemIds;
        }
    
    
    
    
    }
}
