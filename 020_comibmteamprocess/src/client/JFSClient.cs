using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;
using com.ibm.team.repository.service.rest.internalimpl;

namespace com.ibm.team.process.client
{
    /// <summary>
    /// The process services of a repository as its root services document names them.
    /// </summary>
    public interface IJFSClient
    {
        /// <summary>
        /// The URL below which the project areas are found ({url}/{project area item id}).
        /// </summary>
        String GetProjectAreaServiceURL(IProgressMonitor monitor);

        /// <summary>
        /// The URL of the service that reports what the process asks of an operation.
        /// </summary>
        String GetOperationReportServiceURL(IProgressMonitor monitor);

        /// <summary>
        /// The report (XML) at the URL.
        /// </summary>
        String GetOperationReport(String url, IProgressMonitor monitor);
    }

    /// <summary>
    /// Reads the repository's root services document ({repository}rootservices) and the
    /// documents it names, with the repository's session.
    /// </summary>
    public class JFSClient : IJFSClient
    {
        public const String ROOT_SERVICES = "rootservices";
        public const String PROJECT_AREAS = "projectAreas";
        public const String OPERATION_REPORTS = "operationReports";

        private readonly ITeamRepository repository;

        private JFSClient(ITeamRepository repository)
        {
            this.repository = repository;
        }

        public static IJFSClient GetInstance(ITeamRepository repository)
        {
            return new JFSClient(repository);
        }

        public String GetProjectAreaServiceURL(IProgressMonitor monitor)
        {
            return GetServiceURL(PROJECT_AREAS, monitor);
        }

        public String GetOperationReportServiceURL(IProgressMonitor monitor)
        {
            return GetServiceURL(OPERATION_REPORTS, monitor);
        }

        public String GetOperationReport(String url, IProgressMonitor monitor)
        {
            return Encoding.UTF8.GetString(Read(url, monitor));
        }

        /// <summary>
        /// The resource of the root services entry with the name; null when there is none.
        /// </summary>
        private String GetServiceURL(String name, IProgressMonitor monitor)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(new MemoryStream(Read(repository.ConnectionInfo.RepositoryURI + ROOT_SERVICES, monitor)));
            XmlElement service = document.GetElementsByTagName("*").OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
            return service == null ? null : service.GetAttribute("resource", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
        }

        private byte[] Read(String url, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, null, 1);
            try
            {
                return RepositoryRestServiceProxy.DefaultInstance.GetServiceInterfaceManagerForRepository(repository).GetXmlContentInterface().getContent(url);
            }
            finally
            {
                monitor.Done();
            }
        }
    }
}
