using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;

namespace com.ibm.team.filesystem.ui.advicehandlers.cleanworkspace
{
    /// <summary>
    /// Class to analyze a work space for pre-conditions
    /// </summary>
    class WorkspaceAnalyzer
    {

        /// <summary>
        /// Only a precondition with this id is checked for compile errors, and its id is also
        /// stamped on each advice.
        /// </summary>
        private const String PRECONDITION_ID = "com.ibm.team.process.deliver.prohibitCompilationErrors";

        private readonly IScmFunctions scmProvider;

        /// <summary>
        /// Information about the flow targets to analyze.
        /// </summary>
        private List<FlowTargetInfo> flowTargets;

        /// <summary>
        /// The advises obtained after evaluating the work area
        /// </summary>
        public List<SubOperationData> Advises
        {
            get; 
            private set;
        }

        /// <summary>
        /// Success status after analyzing the work area
        /// </summary>
        public bool Success
        {
            get; 
            private set;
        }

        /// <summary>
        /// Constructs for a given workspace area
        /// </summary>
        internal WorkspaceAnalyzer(IScmFunctions provider, IEnumerable<FlowTargetData> flowTargetData)
        {
            Advises = null;
            scmProvider = provider;
            flowTargets = GetFlowTargetInfo(flowTargetData);
        }

        /// <summary>
        /// Wraps each flow target once so parsed precondition data can be stored beside it.
        /// </summary>
        private List<FlowTargetInfo> GetFlowTargetInfo(IEnumerable<FlowTargetData> flowTargetData)
        {
            List<FlowTargetInfo> flowTargetInfoList = new List<FlowTargetInfo>(flowTargetData.Count());
            foreach (var flowTarget in flowTargetData)
            {
                flowTargetInfoList.Add(new FlowTargetInfo(flowTarget));
            }
            return flowTargetInfoList;            
        }
        /// <summary>
        /// Whether problem can be over ridden.
        /// </summary>
        public bool CanOverride
        {
            // True only if every flow target is overrulable; with no targets it is true.
            get 
            {
                Boolean status = true; 
                if (flowTargets != null)
                {      
                    foreach (FlowTargetInfo flowTarget in flowTargets)
                    {                    
                        status &= flowTarget.IsOverrulable;
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Whether the work area needs analysis
        /// </summary>
        /// <returns>true if we need to analyze</returns>
        internal bool ShouldAnalyzeWorkspace()
        {
            return true;
        }

        /// <summary>
        /// Parses the Xml to get the preconditions so that we can evaluate errors
        /// </summary>
        /// <param name="xmlData"></param>
        /// <param name="flowTarget"></param>
        /// <param name="repoName">repo information for logging</param>
        /// <param name="paName">project information for logging</param>
        /// <returns></returns>
        private static bool ParseXmlAndGetData(String xmlData, FlowTargetInfo flowTarget, String repoName, String paName)
        {
            Boolean status = true;
            String description = null;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops external entities and DTDs from being fetched while
                // parsing.
                xmlDoc.XmlResolver = null;
                xmlDoc.InnerXml = xmlData;
                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("jp06:precondition");
                foreach (XmlElement element in nodeList)
                {                    
                    XPathNavigator nav = element.CreateNavigator();
                    if (nav != null)
                    {                    
                       String id = nav.GetAttribute("id", element.NamespaceURI);
                       if (PRECONDITION_ID.Equals(id))
                       {
                           // An overrulable value that is missing or not a boolean makes TryParse
                           // set status to false, so the target is treated as not overrulable.
                           Boolean.TryParse(nav.GetAttribute("overrulable", element.NamespaceURI), out status);
                           //This could be null
                           description = nav.GetAttribute("description", element.NamespaceURI);
                           // The finally block still runs and stores status and description before
                           // this return.
                           return true;
                       }
                    }                    
                }               
                
            }
            catch (Exception)
            {
                // A parse error is logged and treated as "precondition not present", so that
                // target adds no advice.
                RTCTrace.Msg(TraceLevel.Error, String.Format("Error parsing the precondition xml for project area {0} in repository {1} having xml {2}", paName, repoName, xmlData));                    
            }
            finally
            {
                flowTarget.IsOverrulable = status;
                flowTarget.Description = description;
            }
            return false;            
        }

        /// <summary>
        /// Computes the Advises: for each flow target carrying the compilation error precondition,
        /// reports the affected projects that have build errors.
        /// The query is made only if the solution has compile errors.
        /// </summary>
        internal bool RunAnalysis()
        {
            Advises = new List<SubOperationData>(1);
            List<string> errorPathList = SolutionBuildOutputUtil.GetProjectPathsWithErrors();

            if (errorPathList != null && errorPathList.Count > 0)
            {                                
                foreach (FlowTargetInfo flowTarget in flowTargets)
                {                    
                    ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(flowTarget.RepositoryURL);
                    // Assumes the repository is known to the client; a null repo throws here.
                    if (ParseXmlAndGetData(flowTarget.GetPrecondtionsXML(), flowTarget, repo.ConnectionInfo.Name, flowTarget.ProjectAreaName))
                    {
                        ProjectInfo[] projects = FlowTargetAnalyzer.GetEffectedProjects(scmProvider, flowTarget.GetChangeSets(), null);
                        StringBuilder sb = new StringBuilder();
                        if (projects != null && projects.Length > 0)
                        {
                            foreach (ProjectInfo project in projects)
                            {
                                // checking full path match for error path as we will get an incorrect project name if there
                                //is a subProject directory between the actual project directory and the workspace root.
                                if (errorPathList.Contains(project.UniqueName))
                                {
                                    sb.AppendLine(project.ProjectName);
                                }
                            }
                            if (sb.Length > 0)
                            {
                                Advises.Add(new SubOperationData(String.Empty)
                                {
                                    Severity = Severity.ERROR,
                                    Message = String.Format(FilesystemUIResources.CleanProjectsMsg),
                                    Problem = String.Format("{0}\n{1}\n", FilesystemUIResources.CleanProjectsErrorMsg, sb.ToString()),
                                    Data = null,
                                    ID = WorkspaceAnalyzer.PRECONDITION_ID,
                                    Reason = flowTarget.Description
                                });
                            }
                        }
                    }
                }
            }
            // Success means no flow target produced an error advice.
            Success = Advises.Count == 0;
            return Success;
        }     
           
        /// <summary>
        /// Class to hold information used in this analyzer
        /// </summary>
        class FlowTargetInfo
        {
            private FlowTargetData flowTargetData;
            public FlowTargetInfo(FlowTargetData flowTargetData)
            {
                this.flowTargetData = flowTargetData;
            }

            public Boolean NeedsAnalysis { get; set; }

            public String Description { get; set; }            

            internal List<TreeItem> GetChangeSets()
            {
                return flowTargetData.GetChangeSets();
            }

            internal string GetPrecondtionsXML()
            {
                return flowTargetData.PreCondtionXML;
            }

            public Boolean IsOverrulable { get; set; }            

            internal string RepositoryURL
            {
                get
                {
                    return flowTargetData.RepositoryURL;
                }
            }

            internal string ProjectAreaName
            {
                get
                {
                    return flowTargetData.ProjectAreaName;

                }
            }
        }        
    }
}
