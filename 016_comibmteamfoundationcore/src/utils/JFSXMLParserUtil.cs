/*
 * Reads service-description XML: it maps a service name to an XPath query, loads bytes or a string
 * into an XPathNavigator, registers the prefixes those queries use, and evaluates a query to a
 * string. A caller loads a document with GetPathNavigator, builds a manager from that navigator
 * with GetJFSNamespaceManager, then passes a query from GetServiceURI or GetXPathForOperationID,
 * with both, to GetValue. Loading errors are traced and come back as a null navigator rather than
 * an exception.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.core.utils
{
    public class JFSXMLParserUtil
    {
        public enum JFSServiceNames
        {
            PROCESS_SECURITY,
            PROJECT_AREA,
            OPERATION_SERVICE,
            OPERATION_REPORT_SERVICE
        };
        
        public const string ROOT_SERVICES_URI = "rootservices";
        //XPATH queries
        private const String PROCESS_SERVICE_URI = "/rdf:Description/jp06:processSecurity/@rdf:resource";
        private const String PROJECT_AREA_URI = "/rdf:Description/jp06:projectAreas/@rdf:resource";
        /// <summary>
        /// These two select element text under a process-security root, while the two above select
        /// an rdf:resource attribute of an rdf:Description root.
        /// </summary>
        private const String OPERATION_SERVICE_URI = "/jp06:process-security/jp06:operations-url";
        private const String OPERATION_REPORT_SERVICE_URI = "/jp06:process-security/jp06:operation-reports-url";
        /// <summary>
        /// GetXPathForOperationID fills {0}; the query picks the operation-report-url of the
        /// operation whose operationId attribute equals it.
        /// </summary>
        private const String OPERATION_REPORT_URI = "/jp06:operations/jp06:operation[@jp06:operationId=\"{0}\"]/jp06:operation-report-url";

        /// <summary>
        /// Gets the service URI.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns></returns>
        public static String GetServiceURI(JFSServiceNames serviceName)
        {
            // Each enum member maps to one query; a value outside the enum gets null.
            switch (serviceName)
            {
                case JFSServiceNames.PROCESS_SECURITY:
                    return PROCESS_SERVICE_URI;
                case JFSServiceNames.OPERATION_SERVICE:
                    return OPERATION_SERVICE_URI;
                case JFSServiceNames.OPERATION_REPORT_SERVICE:
                    return OPERATION_REPORT_SERVICE_URI;
                case JFSServiceNames.PROJECT_AREA:
                    return PROJECT_AREA_URI;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the path navigator.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static XPathNavigator GetPathNavigator(byte[] input)
        {
            // Stays null if loading fails, and that null is what the caller receives.
            XPathNavigator navigator = null;
            try
            {
                System.IO.Stream stream = new System.IO.MemoryStream(input);
                XmlDocument root = new XmlDocument();
                // A null resolver keeps the document from fetching external DTDs or entities while
                // loading.
                root.XmlResolver = null;
                root.Load(stream);
                navigator = root.CreateNavigator();
            }
            catch (Exception)
            {
                // The exception itself is dropped; only this fixed message is traced.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error reading XML : GetPathNavigator");
            }

            return navigator;
        }

        /// <summary>
        /// Gets the path navigator.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns></returns>
        public static XPathNavigator GetPathNavigator(String input)
        {
            XPathNavigator navigator = null;
            try
            {
                XmlDocument root = new XmlDocument();
                XmlReaderSettings settings = new XmlReaderSettings();
                // Ignore skips a DOCTYPE, where the default Prohibit setting would throw.
                settings.DtdProcessing = DtdProcessing.Ignore;
                // XmlReader.Create(String) treats input as a URI or file path to read from, not as
                // XML text.
                using (XmlReader reader = XmlReader.Create(input, settings))
                {
                    root.Load(reader);
                }
                navigator = root.CreateNavigator();
            }
            catch (Exception)
            {
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, "Error reading XML : GetPathNavigator");
            }

            return navigator;
        }

        /// <summary>
        /// Gets the JFS namespace manager.
        /// </summary>
        /// <param name="navigator">The navigator.</param>
        /// <returns></returns>
        public static XmlNamespaceManager GetJFSNamespaceManager(XPathNavigator navigator)
        {
            // Built on the navigator's name table so prefixes resolve against that document's
            // names.
            XmlNamespaceManager manager = new XmlNamespaceManager(navigator.NameTable);
            // jp06 is used by every query in this class, rdf by the two that read rdf:Description.
            manager.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            manager.AddNamespace("dc", "http://purl.org/dc/terms/");
            manager.AddNamespace("jfs", "http://jazz.net/xmlns/prod/jazz/jfs/1.0/");
            manager.AddNamespace("jd", "http://jazz.net/xmlns/prod/jazz/discovery/1.0/");
            manager.AddNamespace("jp", "http://jazz.net/xmlns/prod/jazz/process/1.0/");
            manager.AddNamespace("jp06", "http://jazz.net/xmlns/prod/jazz/process/0.6/");
            return manager;
        }

        public static String GetXPathForOperationID(String operationName)
        {
            // For example, "deliver" yields
            // /jp06:operations/jp06:operation[@jp06:operationId="deliver"]/jp06:operation-report-url.
            return String.Format(OPERATION_REPORT_URI, operationName);
        }

        public static String GetValue(XPathNavigator navigator, XmlNamespaceManager manager, String xQuery)
        {
            // Gives the first match in document order or null; a prefix not registered in the
            // manager makes this throw.
            XPathNavigator selectedNode = navigator.SelectSingleNode(xQuery, manager);
            if (selectedNode == null)
            {
                return null;
            }

            // An attribute's Value is its text; an element's is the joined text of all its
            // descendants.
            return selectedNode.Value;
        }
    }
}
