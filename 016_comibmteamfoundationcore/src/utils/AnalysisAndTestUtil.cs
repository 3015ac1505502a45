/*
 * Declares an empty class with only a public parameterless constructor.
 */
namespace com.ibm.team.foundation.core.utils
{
    public class AnalysisAndTestUtil
    {
        public AnalysisAndTestUtil()
        {}
    }
}
