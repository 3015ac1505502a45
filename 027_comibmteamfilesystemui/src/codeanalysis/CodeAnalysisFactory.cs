using System;
using System.Collections.Generic;
using System.Diagnostics;

using com.ibm.team.foundation.core.codeanalysis;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.utils;

using com.ibm.team.repository.common;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.filesystem.ui.codeanalysis
{
    /// <summary>
    /// A factory to manage the code analysis tools. Only the DefaultInstance is used.
    /// </summary>
    public class CodeAnalysisFactory
    {
        /// <summary>
        /// Keyed by tool id; the first tool added for an id wins and later ones with the same id
        /// are ignored.
        /// </summary>
        private readonly IDictionary<string, ICodeAnalysisTool> tools;
        private static readonly Object objLock = new Object();
        private static CodeAnalysisFactory instance = null;
        private CodeAnalysisFactory()
        {
            tools = new Dictionary<string, ICodeAnalysisTool>(1);
            // The tools that the client knows; a precondition naming another tool uses the
            // generic one.
            AddTool(ToolFxCop.DefaultInstance);
            AddTool(ToolGeneric.DefaultInstance);
            AddTool(DummyErrorTool.DefaultInstance);
        }

        /// <summary>
        /// The singleton instance
        /// </summary>
        public static CodeAnalysisFactory DefaultInstance
        {
            get
            {
                // The lock makes sure concurrent first calls create only one instance.
                lock (objLock)
                {
                    if (instance == null)
                    {
                        instance = new CodeAnalysisFactory();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Carries inputs to the background step and brings its result back, because the runner
        /// hands over one argument object.
        /// </summary>
        class Arg
        {
            public String ToolId { get; set; }

            public ProjectInfo[] Projects { get; set; }

            public CodeAnalysisToolConfigData ConfigData { get; set; }

            public List<SubOperationData> Advises { get; set; }
        }

        /// <summary>
        /// Adds a tool to the list of tools
        /// </summary>
        /// <param name="tool">The tool to be added</param>
        public void AddTool(ICodeAnalysisTool tool)
        {
            if (!tools.ContainsKey(tool.ToolID))
            {
                RTCTrace.Msg(TraceLevel.Info, "Adding tool with id: " + tool.ToolID);
                tools.Add(tool.ToolID, tool);
            }
        }

        private Boolean CheckToolPath(CodeAnalysisToolConfigData configData, String toolID)
        {
            // Throws if the id was never registered; callers make sure it was.
            return tools[toolID].IsToolPathValid(configData);
        }

        private List<SubOperationData> Analyse(ProjectInfo[] projects, CodeAnalysisToolConfigData configData, String toolID, IProgressMonitor monitor)
        {
            //Project null or empty means all projects in Solution
            if ((projects == null || projects.Length == 0))
            {
                return tools[toolID].Execute(SolutionUtils.GetAllProjectInSolution(),
                    configData, monitor);
            }            
            return tools[toolID].Execute(projects, configData, monitor);
        }

        /// <summary>
        /// Obtains the tool configuration data
        /// </summary>
        /// <param name="toolId">Tool to obtain the configuration from</param>
        /// <param name="overrulable">Whether the checks can be overriden</param>
        /// <param name="toolConfigXml">The Xml string with the tool configuration</param>
        /// <returns>TheToolConfigData object</returns>
        public CodeAnalysisToolConfigData GetConfigData(String toolId, Boolean overrulable, String toolConfigXml)
        {
            if (tools.ContainsKey(toolId))
            {
                return tools[toolId].GetToolData(overrulable, toolConfigXml);
            }
            // Unknown tool ids get configuration from the generic tool instead of failing.
            return ToolGeneric.DefaultInstance.GetToolData(overrulable, toolConfigXml);
        }

        /// <summary>
        /// Run all the code analysis
        /// </summary>
        /// <param name="projects"> The projects to be analyzed </param>
        /// <param name="configData">Configuration for the tool</param>
        /// <param name="toolId">The id of the tool to be used for the analysis</param>
        public List<SubOperationData> Analyse(ProjectInfo[] projects, CodeAnalysisToolConfigData configData, String toolId)
        {
            if (String.IsNullOrEmpty(toolId) || !tools.ContainsKey(toolId))
            {
                RTCTrace.Msg(TraceLevel.Error, String.Format(
                    "Code Analysis Tool class with id {0} not found, using generic tool", toolId ?? "null"));
                // Unknown or empty ids fall back to this generic tool id, which must itself be
                // registered, or the lookups below throw.
                toolId = "com.ibm.team.scm.vsclient.generic";
            }
            if (!CheckToolPath(configData, toolId))
            {
                // An invalid tool path yields one not-found entry instead of running the analysis.
                List<SubOperationData> result =
                    new List<SubOperationData>(1)
                    {
                        tools[toolId].RaiseToolNotFound(configData)
                     };
                return result;
            }
            IProgressViewer viewer = new VsStatusbarProgressViewer(System.Windows.Threading.Dispatcher.CurrentDispatcher, "Running Code Analysis...");

            Arg arg = new Arg
            {
                ToolId = toolId,
                Advises = null,
                Projects = projects,
                ConfigData = configData
            };

            OperationRunner<Arg,List<SubOperationData>> runner = new OperationRunner<Arg,List<SubOperationData>>(viewer);

            // Blocking so that arg.Advises is filled by the finish callback before it is read
            // below.
            runner.IsBlocking = true;
            runner.Run(ExecuteRunCodeAnalysis, arg, FinishRunCodeAnalysis);

            if (arg.Advises != null && arg.Advises.Count > 0)
            {
                return arg.Advises;
            }
            // An empty result is reported as null, the same as no result, so callers must check
            // for null.
            return null;
        }

        private List<SubOperationData> ExecuteRunCodeAnalysis(Arg argument, IProgressMonitor monitor)
        {
            return Analyse( argument.Projects,
                argument.ConfigData, argument.ToolId, monitor);
        }

        private static void FinishRunCodeAnalysis(Arg argument, List<SubOperationData> result, Boolean iscanceled, Exception exception)
        {
            // Stores the result whether or not the run was cancelled or failed; on failure result
            // may be null.
            argument.Advises = result;
        }



        public Boolean GetOperationPreconditions(ITeamRepository repository)
        {
            return true;
        }


    }
}
