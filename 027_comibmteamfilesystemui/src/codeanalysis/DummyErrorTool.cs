using System;
using System.Collections.Generic;
using com.ibm.team.foundation.core.codeanalysis;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;



namespace com.ibm.team.filesystem.ui.codeanalysis
{
    /// <summary>
    ///  This is a dummy code analysis tool implementation that always creates advice noting external tool
    /// error.
    /// </summary>
    public class DummyErrorTool : ICodeAnalysisTool
    {
        /// <summary>
        /// Fixed identifier returned by ToolID; config lookup by this id depends on it staying
        /// constant.
        /// </summary>
        public const string TOOL_ID = "com.ibm.team.com.vs.tool.AlwaysError";
        /// <summary>
        /// Single shared instance; the private constructor prevents others.
        /// </summary>
        public static DummyErrorTool DefaultInstance = new DummyErrorTool();
        
        private DummyErrorTool()
        {
        }

        /// <summary>
        /// Execute the code analysis tool. 
        /// </summary>
        /// <param name="projects">Projects to run code analysis tool on.</param>
        /// <param name="configData">Tool specific configuration data</param>
        /// <param name="monitor">progress monitor.</param>
        /// <returns> List of SubOperationData </returns>
        public List<SubOperationData> Execute(ProjectInfo[] projects, CodeAnalysisToolConfigData configData, IProgressMonitor monitor)
        {
            // Returns the advice carried in the config data itself; any other config type is
            // traced and yields null, which callers must tolerate.
            if (configData is DummyErrorConfigData)
            {
               return ((DummyErrorConfigData)configData).Advises;
            }
            else
            {
                RTCTrace.Msg(TraceLevel.Error, "Config data is not of type DummyErrorConfigData");
                return null;
            }
        }

        public bool IsToolPathValid(CodeAnalysisToolConfigData configData)
        {
            // No external executable is involved, so the path always counts as valid and
            // RaiseToolNotFound is never needed.
            return true;
        }

        public SubOperationData RaiseToolNotFound(CodeAnalysisToolConfigData configData)
        {
            return null;
        }
        /// <summary>
        ///  Returns the tools uuid string.
        /// </summary>
        public String ToolID { get { return TOOL_ID; } }

        public CodeAnalysisToolConfigData GetToolData(bool overrulable, string toolDataXML) {
            return new DummyErrorConfigData(overrulable);
        }
    }
}
