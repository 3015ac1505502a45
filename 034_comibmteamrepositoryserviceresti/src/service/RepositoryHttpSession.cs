using System.Net;

namespace com.ibm.team.repository.service.transport.http
{
    /// <summary>
    /// The HTTP session of one login: the cookies that the server set, sent with every later call.
    /// </summary>
    public class RepositoryHttpSession
    {
        public RepositoryHttpSession()
        {
            CC = new CookieContainer();
        }

        public CookieContainer CC { get; private set; }
    }
}
