using com.ibm.team.repository.common;

namespace com.ibm.team.repository.service.rest.internalimpl
{
    /// <summary>
    /// Hands out the service interfaces of one repository; every call made through them uses the
    /// repository's current session.
    /// </summary>
    public class ServiceInterfaceManager
    {
        /// <summary>
        /// Where the content of an item is read by its id.
        /// </summary>
        public const string CONTENT_PATH = "resource/content/";

        private readonly ITeamRepository repository;
        private readonly RepositoryRestInvocationProxy.AcquireCookieContainer acquireCookieContainer;
        private readonly GenericWebService genericWebService;
        private readonly GenericWebService xmlContentService;

        internal ServiceInterfaceManager(ITeamRepository repository, RepositoryRestInvocationProxy.AcquireCookieContainer acquireCookieContainer)
        {
            this.repository = repository;
            this.acquireCookieContainer = acquireCookieContainer;
            genericWebService = new GenericWebService(repository, acquireCookieContainer, "*/*");
            xmlContentService = new GenericWebService(repository, acquireCookieContainer, "application/xml");
        }

        public T GetModeledRestServiceInterface<T>()
        {
            return RepositoryRestInvocationProxy.CreateServerRestProxy<T>(repository, acquireCookieContainer);
        }

        public T GetBuildRestServiceInterface<T>()
        {
            return BuildRestInvocationProxy.CreateServerRestProxy<T>(repository, acquireCookieContainer);
        }

        /// <summary>
        /// Its two-argument methods send the second argument as a JSON body, as a build result's
        /// state change wants it.
        /// </summary>
        public T GetBuildResultPutServiceInterface<T>()
        {
            return BuildResultCancelInvocationProxy.CreateServerRestProxy<T>(repository, acquireCookieContainer);
        }

        public T GetBuildResultDeleteServiceInterface<T>()
        {
            return BuildRestInvocationProxy.CreateServerRestProxy<T>(repository, acquireCookieContainer);
        }

        public T GetBuildRequestCheckServiceInterface<T>()
        {
            return BuildRestInvocationProxy.CreateServerRestProxy<T>(repository, acquireCookieContainer);
        }

        public T GetBuildResultContributionServiceInterface<T>()
        {
            return BuildRestInvocationProxy.CreateServerRestProxy<T>(repository, acquireCookieContainer);
        }

        public T GetBuildUrlServiceInterface<T>()
        {
            return BuildRestInvocationProxy.CreateServerRestProxy<T>(repository, acquireCookieContainer);
        }

        /// <summary>
        /// Content by item id, handed to the call's IBytesReporter as it arrives.
        /// </summary>
        public T GetContentDownloadProxy<T>()
        {
            return ContentRestInvocationProxy.CreateContentProxy<T>(repository, acquireCookieContainer, CONTENT_PATH, "*/*", null);
        }

        /// <summary>
        /// Content by item id, returned as bytes.
        /// </summary>
        public T GetResourceContentInterface<T>()
        {
            return ContentRestInvocationProxy.CreateContentProxy<T>(repository, acquireCookieContainer, CONTENT_PATH, "*/*", null);
        }

        /// <summary>
        /// A resource by its path relative to the repository URI.
        /// </summary>
        public T GetResourceRestServiceInterface<T>()
        {
            return ContentRestInvocationProxy.CreateContentProxy<T>(repository, acquireCookieContainer, "", "*/*", null);
        }

        /// <summary>
        /// An OSLC 2.0 resource, as JSON, by its path relative to the repository URI.
        /// </summary>
        public T GetResourceOSLCContentInterface<T>()
        {
            return ContentRestInvocationProxy.CreateContentProxy<T>(repository, acquireCookieContainer, "", "application/json", "2.0");
        }

        /// <summary>
        /// The same service on every call, so a header or cookie set on it holds for later calls.
        /// </summary>
        public IGenericWebService GetGenericContentInterface()
        {
            return genericWebService;
        }

        public IXMLContentService GetXmlContentInterface()
        {
            return xmlContentService;
        }
    }
}
