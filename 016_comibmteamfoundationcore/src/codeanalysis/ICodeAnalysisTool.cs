using System.Collections.Generic;
using com.ibm.team.foundation.core.data;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.foundation.core.codeanalysis
{
    /// <summary>
    /// Models a code analysis tool
    /// </summary>
    public interface ICodeAnalysisTool
    {
        /// <summary>
        /// Executes the code analysis tool on the specifed projects with given configuration data
        /// and shows progress on the given monitor.
        /// </summary>
        /// <param name="projects">Project info for which code analysis is to be carried out.</param>
        /// <param name="configData">configuration date for the tool instance</param>
        /// <param name="monitor">monitor for showing progress and canceling operation</param>
        /// <returns>list of sub operation data </returns>
        List<SubOperationData> Execute(ProjectInfo[] projects, CodeAnalysisToolConfigData configData, IProgressMonitor monitor);

        /// <summary>
        /// Checks validity of tool path as provided in given configuration data
        /// </summary>
        /// <param name="configData">configuration date for the tool instance</param>
        /// <returns>true if tool path is valid, false otherwise</returns>
        bool IsToolPathValid(CodeAnalysisToolConfigData configData);

        /// <summary>
        /// generates a sub operation data with worarning message and remedial action
        /// </summary>
        /// <param name="configData">configuration date for the tool instance</param>
        /// <returns>subOperationData populated with corresponding warning</returns>
        SubOperationData RaiseToolNotFound(CodeAnalysisToolConfigData configData);
        
        /// <summary>
        /// Unique identifier inside the RTC  
        /// </summary>
        string ToolID { get; }

        /// <summary>
        /// Builds this tool's configuration from its XML form. The overrulable flag is passed
        /// through to CodeAnalysisToolConfigData.IsOverrulable.
        /// </summary>
        CodeAnalysisToolConfigData GetToolData(bool overrulable, string toolDataXML);
    }
}
