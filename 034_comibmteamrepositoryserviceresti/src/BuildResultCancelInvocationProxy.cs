using System;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using com.ibm.team.foundation.common.util;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.transport;

namespace com.ibm.team.repository.service.rest.internalimpl
{
    public class BuildResultCancelInvocationProxy : BuildRestInvocationProxy
    {
        /**
         * Returns a type safe wrapper of T that can be used to call methods of the interface T
         * using Build Rest APIs.  The typed reference can be used to
         * perform Build Rest API operations on the remote repository. The entries are
         * fetched remotely and are not cached locally.
         * 
         * @param repository the repository to call for the operations.
         * @param acquireCookieContainer a method to  acquire a cookie container for the remote operation
         * @return a type safe wrapper for T
         * 
         */
        public static T CreateServerRestProxy<T>(ITeamRepository repository, RepositoryRestInvocationProxy.AcquireCookieContainer acquireCookieContainer)
        {
            // The proxy handler owns the repository and cookie source; every call on the returned
            // T is routed through EvaluateUriAndParameters.
            BuildResultCancelInvocationProxy proxyHandler = new BuildResultCancelInvocationProxy(typeof(T), repository, acquireCookieContainer);
            object obj = proxyHandler.GetTransparentProxy();
            return (T)obj;
        }

        /// <summary>
        /// This should not be called directly by any code as it's intended to be used by the RestInvocationProxy.
        /// </summary>
        /// <param name="myType">the interface type to wrap</param>
        /// <param name="repository">the repository to call for the operations</param>
        /// <param name="acquireCookieContainer">a method to acquire a cookie container for the remote operation</param>
        internal BuildResultCancelInvocationProxy(Type myType, ITeamRepository repository, RepositoryRestInvocationProxy.AcquireCookieContainer acquireCookieContainer)
            : base(myType, repository, acquireCookieContainer)
        {
        }

        /// <summary>
        /// Build the request uri and body to cancel a build result.
        /// The body of the request is a JSON object holding the name and value
        /// of the method's second parameter.
        /// </summary>
        /// <param name="mc">the method message</param>
        /// <param name="uri">the request uri</param>
        /// <param name="body">the request body</param>
        protected override void EvaluateUriAndParameters(IMethodMessage mc, out string uri, out string body)
        {
            string resultUUID;
            string paramName;
            string paramValue;
            // When the method does not take exactly two parameters, both uri and body come back
            // empty rather than throwing, so the caller receives empty strings to send.
            if (GetParameters(out resultUUID, out paramName, out paramValue, mc))
            {
                uri = BuildRestGenerateUri(mc, resultUUID);
                StringBuilder bodyBuilder = new StringBuilder();
                // The body is built by plain concatenation; paramName goes in as is and
                // paramValue is escaped as a JSON string. A null
                // value appends nothing, giving "name":"".
                bodyBuilder.Append('{');    // begin json string
                bodyBuilder.Append('\"');   // begin name
                bodyBuilder.Append(paramName);
                bodyBuilder.Append('\"');   // end name
                bodyBuilder.Append(':');
                bodyBuilder.Append('\"');   // begin value
                bodyBuilder.Append(EscapeJsonString(paramValue));
                bodyBuilder.Append('\"');   // end value
                bodyBuilder.Append('}');    // end json string
                body = bodyBuilder.ToString();
            }
            else
            {
                uri = body = string.Empty;
            }
        }

        /// <summary>
        /// Escape a value for use inside a JSON string; null gives an empty string.
        /// </summary>
        /// <param name="value">the value to escape</param>
        /// <returns>the escaped value</returns>
        private static string EscapeJsonString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Get the parameters.
        /// </summary>
        /// <param name="uuid">the build result UUID</param>
        /// <param name="parameterName">the parameter name</param>
        /// <param name="parameterValue">the parameter value</param>
        /// <param name="mc">the method message</param>
        /// <returns>false if the method does not take exactly two parameters</returns>
        private static bool GetParameters(out string uuid, out string parameterName, out string parameterValue, IMethodMessage mc)
        {
            uuid = null;
            parameterName = null;
            parameterValue = null;
            // The count comes from the method's declared signature, not from the number of
            // arguments passed in the message.
            ParameterInfo[] paramInfos = mc.MethodBase.GetParameters();
            if (paramInfos.Length != 2)
            {
                return false;
            }
            // A first argument that is not a string becomes null here, which leaves an empty
            // segment in the path, e.g. "svc//cancel".
            uuid = mc.GetArg(0) as string;
            // The JSON key is the declared parameter name of the interface method, so renaming
            // that parameter changes the wire format.
            parameterName = mc.GetArgName(1);
            parameterValue = mc.GetArg(1) as string;
            return true;
        }

        /// <summary>
        /// Build the uri from the base uri and the service suffix.
        /// </summary>
        /// <param name="mc">the method message</param>
        /// <param name="resultUUID">the build result UUID</param>
        /// <returns>the build REST path for the build result.</returns>
        private string BuildRestGenerateUri(IMethodMessage mc, string resultUUID)
        {
            // GetBaseURI is expected to end with a separator, since the suffix is appended without
            // one.
            return GetBaseURI() + EvaluateSuffix(mc, resultUUID);
        }

        /// <summary>
        /// Doest the hard work of gluing together the parts of the uri.
        /// </summary>
        /// <param name="mc">the method message</param>
        /// <param name="resultUUID">the build result UUID</param>
        /// <returns>the uri suffix</returns>
        private static string EvaluateSuffix(IMethodMessage mc, string resultUUID)
        {
            foreach (object obj in mc.MethodBase.GetCustomAttributes(false))
            {
                if (obj is RestServiceNameAttribute)
                {
                    // The suffix is service name, result UUID, then method name, e.g. Name
                    // "builds", UUID "abc" and MethodName "cancel" give "builds/abc/cancel". Only
                    // the first RestServiceNameAttribute found is used.
                    return string.Format("{0}/{1}/{2}", ((RestServiceNameAttribute)obj).Name, resultUUID, ((RestServiceNameAttribute)obj).MethodName);
                }
            }
            // A method without RestServiceNameAttribute gets no suffix, so the request goes to the
            // bare base URI.
            return string.Empty;
        }
    }
}
