using System;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using com.ibm.team.repository.common;
using com.ibm.team.repository.transport;

namespace com.ibm.team.repository.service.rest.internalimpl
{
    /// <summary>
    /// A content service: its method's first string argument names the resource, an id below the
    /// proxy's path prefix, or without a prefix a path relative to the repository or an absolute
    /// URL; and the answer is the resource's bytes,
    /// handed to the call's IBytesReporter when it has one.
    /// </summary>
    public class ContentRestInvocationProxy : RepositoryRestInvocationProxy
    {
        private readonly string pathPrefix;
        private readonly string accept;
        private readonly string oslcVersion;

        public static T CreateContentProxy<T>(ITeamRepository repository, AcquireCookieContainer acquireCookieContainer, string pathPrefix, string accept, string oslcVersion)
        {
            return (T)new ContentRestInvocationProxy(typeof(T), repository, acquireCookieContainer, pathPrefix, accept, oslcVersion).GetTransparentProxy();
        }

        protected ContentRestInvocationProxy(Type myType, ITeamRepository repository, AcquireCookieContainer acquireCookieContainer, string pathPrefix, string accept, string oslcVersion)
            : base(myType, repository, acquireCookieContainer)
        {
            this.pathPrefix = pathPrefix;
            this.accept = accept;
            this.oslcVersion = oslcVersion;
        }

        protected override void MapMethod(IMethodMessage mc, out string uri, out string body)
        {
            string target = String.Empty;
            ParameterInfo[] parameters = mc.MethodBase.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType == typeof(string))
                {
                    target = (string)mc.GetArg(i);
                    break;
                }
            }
            uri = pathPrefix.Length == 0 ? HttpTransport.ResolveURI(Repository, target) : GetBaseURI() + pathPrefix + target;
            body = null;
        }

        protected override void PrepareRequest(HttpWebRequest request)
        {
            request.Accept = accept;
            if (oslcVersion != null)
            {
                request.Headers["OSLC-Core-Version"] = oslcVersion;
            }
        }
    }
}
