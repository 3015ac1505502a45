/*
 * Holds one JUnit test class with its item id, name, test, failure and error counts and its test
 * case wrappers.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.build.common.model;
using com.ibm.team.foundation.core.wrappers;


namespace com.ibm.team.build.client.wrappers.tests
{
   public  class JUnitTestClassWrapper
   {
           public string ItemId;
           public string TestClassName;
           public long ErrorCount;
           public long FailureCount;
           public long TestCount;
           public List<JUnitTestCaseWrapper> TestCaseWrappers;

           /// <summary>
           /// Counts arrive in the order test, failure, error, unlike JUnitTestComponentWrapper;
           /// the child list is stored as given, not copied, and may be null.
           /// </summary>
           public JUnitTestClassWrapper(String itemid, String testClassName,
              long testCount, long failureCount, long errorCount,
              List<JUnitTestCaseWrapper> childwrappers)
           {
          
               this.ItemId = itemid;
               this.TestClassName = testClassName;
               this.ErrorCount = errorCount;
               this.FailureCount = failureCount;
               this.TestCount = testCount;
               this.TestCaseWrappers = childwrappers;

           }


   }
}
