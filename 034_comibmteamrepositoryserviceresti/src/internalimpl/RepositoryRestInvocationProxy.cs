using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using com.ibm.team.foundation.common.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.repository.common.transport;
using com.ibm.team.repository.common.util;
using com.ibm.team.repository.transport;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace com.ibm.team.repository.service.rest.internalimpl
{
    /// <summary>
    /// Stands behind a service interface and turns each call into an HTTP request to the
    /// repository: the HTTP method from the method name's verb (get, post, put, delete), the path
    /// from the RestServiceName attributes, the arguments as query parameters (GET, DELETE) or as
    /// a JSON object body (POST, PUT), the repository's session cookies, and the JSON answer read
    /// into the method's return type (byte[] and string take the answer as it is).
    /// </summary>
    public class RepositoryRestInvocationProxy : RealProxy
    {
        /// <summary>
        /// Hands out the cookies of the repository's session for a call.
        /// </summary>
        public delegate CookieContainer AcquireCookieContainer(ITeamRepository repository);

        private static readonly string[] VERBS = { "get", "post", "put", "delete" };

        private readonly Type myType;
        private readonly ITeamRepository repository;
        private readonly AcquireCookieContainer acquireCookieContainer;

        /// <summary>
        /// A modelled service: the interface's RestServiceName names the service, and a method
        /// getFooBar calls "service/NAME/fooBar" (a method's own RestServiceName gives its path).
        /// </summary>
        public static T CreateServerRestProxy<T>(ITeamRepository repository, AcquireCookieContainer acquireCookieContainer)
        {
            return (T)new RepositoryRestInvocationProxy(typeof(T), repository, acquireCookieContainer).GetTransparentProxy();
        }

        protected RepositoryRestInvocationProxy(Type myType, ITeamRepository repository, AcquireCookieContainer acquireCookieContainer)
            : base(myType)
        {
            this.myType = myType;
            this.repository = repository;
            this.acquireCookieContainer = acquireCookieContainer;
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage mc = (IMethodCallMessage)msg;
            MethodInfo method = (MethodInfo)mc.MethodBase;
            try
            {
                if (method.DeclaringType == typeof(object))
                {
                    return new ReturnMessage(method.Invoke(this, mc.Args), null, 0, mc.LogicalCallContext, mc);
                }
                IProgressMonitor monitor = FindArgument<IProgressMonitor>(mc);
                ProgressMonitorUtil.CheckCancel(monitor);
                string uri;
                string body;
                EvaluateUriAndParameters(mc, out uri, out body);
                // An empty uri means that the proxy leaves this method to the standard mapping.
                if (String.IsNullOrEmpty(uri))
                {
                    MapMethod(mc, out uri, out body);
                }
                HttpWebRequest request = HttpTransport.CreateRequest(repository, GetHttpMethod(method), uri, acquireCookieContainer(repository));
                PrepareRequest(request);
                byte[] answer = HttpTransport.Send(request, body, "application/json; charset=utf-8", monitor, FindArgument<IBytesReporter>(mc));
                return new ReturnMessage(ReadAnswer(method, answer), null, 0, mc.LogicalCallContext, mc);
            }
            catch (Exception e)
            {
                // The caller can log in again to the repository that refused the call.
                RepositoryConnectionException refused = e as RepositoryConnectionException;
                if (refused != null && refused.Repository == null)
                {
                    refused.Repository = repository;
                }
                return new ReturnMessage(e, mc);
            }
        }

        /// <summary>
        /// The request URI and body of a call; the standard mapping unless a proxy maps some
        /// methods its own way.
        /// </summary>
        protected virtual void EvaluateUriAndParameters(IMethodMessage mc, out string uri, out string body)
        {
            MapMethod(mc, out uri, out body);
        }

        /// <summary>
        /// The standard mapping of this kind of proxy.
        /// </summary>
        protected virtual void MapMethod(IMethodMessage mc, out string uri, out string body)
        {
            RestServiceNameAttribute attribute = GetAttribute(mc.MethodBase);
            string path = attribute != null
                ? (attribute.MethodName != null ? attribute.Name + "/" + attribute.MethodName : attribute.Name)
                : "service/" + GetServiceName(mc.MethodBase) + "/" + GetResourceName(mc.MethodBase);
            WithParameters(mc, path, GetParameters(mc, 0), out uri, out body);
        }

        /// <summary>
        /// Asks for JSON; content proxies ask for what they read.
        /// </summary>
        protected virtual void PrepareRequest(HttpWebRequest request)
        {
            request.Accept = "application/json";
        }

        /// <summary>
        /// The repository URI, ending with a separator.
        /// </summary>
        protected string GetBaseURI()
        {
            return RepositoryURIUtil.WithSeparator(repository.ConnectionInfo.RepositoryURI);
        }

        protected ITeamRepository Repository
        {
            get { return repository; }
        }

        protected static RestServiceNameAttribute GetAttribute(MemberInfo member)
        {
            return (RestServiceNameAttribute)Attribute.GetCustomAttribute(member, typeof(RestServiceNameAttribute), false);
        }

        /// <summary>
        /// The name on the proxied interface, which may differ from the name on the interface that
        /// declares the method; else the declaring interface's, else the interface's full name.
        /// </summary>
        private string GetServiceName(MethodBase method)
        {
            RestServiceNameAttribute attribute = GetAttribute(myType) ?? GetAttribute(method.DeclaringType);
            return attribute != null ? attribute.Name : myType.FullName;
        }

        /// <summary>
        /// The method name without its verb, with a lower-case first letter: getFooBar gives
        /// fooBar.
        /// </summary>
        protected static string GetResourceName(MethodBase method)
        {
            string name = method.Name;
            foreach (string verb in VERBS)
            {
                if (name.Length > verb.Length && name.StartsWith(verb, StringComparison.Ordinal))
                {
                    name = name.Substring(verb.Length);
                    break;
                }
            }
            return Char.ToLowerInvariant(name[0]) + name.Substring(1);
        }

        /// <summary>
        /// The verb the method name starts with, GET when it starts with none.
        /// </summary>
        protected static string GetHttpMethod(MethodBase method)
        {
            foreach (string verb in VERBS)
            {
                if (method.Name.StartsWith(verb, StringComparison.Ordinal))
                {
                    return verb.ToUpperInvariant();
                }
            }
            return "GET";
        }

        /// <summary>
        /// Each argument from the given position on, by name: the fields of a parameter wrapper,
        /// or the argument itself under its parameter name. Monitors, reporters and nulls are no
        /// parameters.
        /// </summary>
        protected static IList<KeyValuePair<string, object>> GetParameters(IMethodMessage mc, int first)
        {
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            for (int i = first; i < mc.ArgCount; i++)
            {
                object value = mc.GetArg(i);
                if (value == null || value is IProgressMonitor || value is IBytesReporter)
                {
                    continue;
                }
                IParameterWrapper wrapper = value as IParameterWrapper;
                if (wrapper != null)
                {
                    parameters.AddRange(ParameterWrapperUtil.GetParameters(wrapper));
                }
                else
                {
                    parameters.Add(new KeyValuePair<string, object>(mc.GetArgName(i), value));
                }
            }
            return parameters;
        }

        /// <summary>
        /// The URI of the path with the parameters in its query (a null, or a null element of an
        /// array, left out), or, for POST and PUT, the URI of the path and the parameters as a JSON object.
        /// </summary>
        protected void WithParameters(IMethodMessage mc, string path, IList<KeyValuePair<string, object>> parameters, out string uri, out string body)
        {
            string method = GetHttpMethod(mc.MethodBase);
            if (method == "POST" || method == "PUT")
            {
                JObject json = new JObject();
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    json[parameter.Key] = JToken.FromObject(parameter.Value);
                }
                uri = GetBaseURI() + path;
                body = json.ToString(Formatting.None);
                return;
            }
            StringBuilder query = new StringBuilder();
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                IEnumerable values = parameter.Value is string ? null : parameter.Value as IEnumerable;
                foreach (object value in values ?? new object[] { parameter.Value })
                {
                    if (value == null)
                    {
                        continue;
                    }
                    query.Append(query.Length == 0 ? '?' : '&').Append(Uri.EscapeDataString(parameter.Key))
                        .Append('=').Append(Uri.EscapeDataString(ToQueryValue(value)));
                }
            }
            uri = GetBaseURI() + path + query;
            body = null;
        }

        private static string ToQueryValue(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            if (value is string)
            {
                return (string)value;
            }
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : JsonConvert.SerializeObject(value);
        }

        private static object ReadAnswer(MethodInfo method, byte[] answer)
        {
            Type type = method.ReturnType;
            if (type == typeof(void) || answer == null)
            {
                return null;
            }
            if (type == typeof(byte[]))
            {
                return answer;
            }
            string text = Encoding.UTF8.GetString(answer);
            if (type == typeof(string))
            {
                return text;
            }
            if (text.Trim().Length == 0)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            CustomEnvelopeAttribute envelope = (CustomEnvelopeAttribute)Attribute.GetCustomAttribute(method, typeof(CustomEnvelopeAttribute), false);
            if (envelope != null)
            {
                text = envelope.Prefix + text + envelope.Suffix;
            }
            try
            {
                return JsonConvert.DeserializeObject(text, type);
            }
            catch (JsonException e)
            {
                throw new TeamRepositoryException(e.Message, e);
            }
        }

        private static T FindArgument<T>(IMethodMessage mc) where T : class
        {
            for (int i = 0; i < mc.ArgCount; i++)
            {
                T value = mc.GetArg(i) as T;
                if (value != null)
                {
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Every method of the proxied interface and of the interfaces it extends.
        /// </summary>
        protected IEnumerable<MethodInfo> GetInterfaceMethods()
        {
            List<MethodInfo> methods = new List<MethodInfo>(myType.GetMethods());
            foreach (Type parent in myType.GetInterfaces())
            {
                methods.AddRange(parent.GetMethods());
            }
            return methods;
        }
    }
}
