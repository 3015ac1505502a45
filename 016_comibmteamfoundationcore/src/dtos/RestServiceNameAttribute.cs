using System;

namespace com.ibm.team.foundation.dtos
{
    /// <summary>
    /// Names the server service that a REST service interface, or one of its methods, calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false)]
    public class RestServiceNameAttribute : Attribute
    {
        public RestServiceNameAttribute(String name) : this(name, null) { }

        public RestServiceNameAttribute(String name, String methodName)
        {
            Name = name;
            MethodName = methodName;
        }

        /// <summary>
        /// The service's name or path on the server.
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// The last segment of the request path, or null.
        /// </summary>
        public String MethodName { get; private set; }
    }
}
