/*
 * Records one JUnit test case: its name, class name, whether it failed or errored, and content ids
 * for the failure and error details.
 */
using System;
using com.ibm.team.build.common.model;
using com.ibm.team.foundation.core.wrappers;


namespace com.ibm.team.build.client.wrappers.tests
{
    public class JUnitTestCaseWrapper
    {
        public String Name;
        public string TestClassName;
        public bool Failure;
        public bool Error;
        public string FailureContentId;
        public string ErrorContentId;

        public JUnitTestCaseWrapper(String name, string testClassName, bool failure,
                bool error, string failureContentString, string errorContentString)
        {
            this.Name = name;
            this.TestClassName = testClassName;
            this.Failure = failure;
            this.Error = error;
            // The content string parameters are stored unchanged in the FailureContentId and
            // ErrorContentId fields.
            this.FailureContentId = failureContentString;
            this.ErrorContentId = errorContentString;
        }
    }
}
