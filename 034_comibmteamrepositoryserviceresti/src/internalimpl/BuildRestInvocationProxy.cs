using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using com.ibm.team.foundation.dtos;
using com.ibm.team.repository.common;

namespace com.ibm.team.repository.service.rest.internalimpl
{
    /// <summary>
    /// A build REST service: each method names its path with RestServiceName(path[, methodName]).
    /// The request goes to path, then the first argument when that is a string (the item's id),
    /// then methodName; the other arguments are the parameters. A method without methodName whose
    /// path another method of the interface shares adds its own name without the verb (getengines
    /// calls "path/engines").
    /// </summary>
    public class BuildRestInvocationProxy : RepositoryRestInvocationProxy
    {
        public static new T CreateServerRestProxy<T>(ITeamRepository repository, AcquireCookieContainer acquireCookieContainer)
        {
            return (T)new BuildRestInvocationProxy(typeof(T), repository, acquireCookieContainer).GetTransparentProxy();
        }

        protected BuildRestInvocationProxy(Type myType, ITeamRepository repository, AcquireCookieContainer acquireCookieContainer)
            : base(myType, repository, acquireCookieContainer)
        {
        }

        protected override void MapMethod(IMethodMessage mc, out string uri, out string body)
        {
            RestServiceNameAttribute attribute = GetAttribute(mc.MethodBase);
            if (attribute == null)
            {
                base.MapMethod(mc, out uri, out body);
                return;
            }
            string path = attribute.Name;
            ParameterInfo[] parameters = mc.MethodBase.GetParameters();
            int first = 0;
            if (parameters.Length > 0 && parameters[0].ParameterType == typeof(string))
            {
                path += "/" + Uri.EscapeDataString((string)mc.GetArg(0) ?? String.Empty);
                first = 1;
            }
            if (attribute.MethodName != null)
            {
                path += "/" + attribute.MethodName;
            }
            else if (first == 0 && SharesPath(mc.MethodBase, attribute))
            {
                path += "/" + GetResourceName(mc.MethodBase);
            }
            WithParameters(mc, path, GetParameters(mc, first), out uri, out body);
        }

        private bool SharesPath(MethodBase method, RestServiceNameAttribute attribute)
        {
            foreach (MethodInfo other in GetInterfaceMethods())
            {
                RestServiceNameAttribute otherAttribute = GetAttribute(other);
                if (other.Name != method.Name && otherAttribute != null
                    && otherAttribute.Name == attribute.Name && otherAttribute.MethodName == attribute.MethodName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
