using System;

namespace com.ibm.team.repository.common.transport
{
    /// <summary>
    /// Wraps the JSON answer of a REST method before it is read: Prefix goes before the answer
    /// and Suffix after it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class CustomEnvelopeAttribute : Attribute
    {
        public CustomEnvelopeAttribute(String prefix, String suffix)
        {
            Prefix = prefix;
            Suffix = suffix;
        }

        public String Prefix { get; private set; }

        public String Suffix { get; private set; }
    }
}
