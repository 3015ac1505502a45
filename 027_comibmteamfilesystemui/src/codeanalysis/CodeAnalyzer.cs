/*
 * Runs the static-analysis delivery check over a set of flow targets and collects the resulting
 * advice. The constructor wraps each FlowTargetData in a private FlowTargetInfo, and RunAnalysis
 * later fills each one's ConfigData by parsing its precondition XML. A target with config data has
 * its affected projects, minus the configured exclusions, handed to the analysis factory. Every
 * advice returned is gathered into Advises, and Success is true only when none was produced.
 * CanOverride reads the same per-target config, so it reflects the last RunAnalysis call.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using com.ibm.team.filesystem.ui.advicehandlers;
using com.ibm.team.foundation.core.codeanalysis;
using com.ibm.team.foundation.core.data;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.RTC.NET.diagnostic;
using Severity = com.ibm.team.foundation.core.data.Severity;
using com.ibm.team.filesystem.ui.resources;
using System.Diagnostics;
using System.Xml.XPath;

namespace com.ibm.team.filesystem.ui.codeanalysis
{
  internal class CodeAnalyzer
  {
    private const String PRECONDITION_ID = "com.ibm.team.process.vsclient.deliver.requireStaticAnalysis";

    /// <summary>
    /// Stays null until RunAnalysis runs; each run replaces it with a fresh list, so advice from
    /// earlier runs is dropped.
    /// </summary>
    public List<SubOperationData> Advises { get; private set; }
    public bool Success { get; private set; }

    private readonly IScmFunctions scmProvider;
    /// <summary>
    /// Built once in the constructor; each entry's ConfigData is overwritten on every RunAnalysis
    /// call.
    /// </summary>
    private List<FlowTargetInfo> flowTargets;

    internal CodeAnalyzer(IScmFunctions provider, IEnumerable<FlowTargetData> flowTargetData)
    {
      Advises = null;
      this.scmProvider = provider;
      this.flowTargets = this.GetFlowTargetInfo(flowTargetData);
    }

    private List<FlowTargetInfo> GetFlowTargetInfo(IEnumerable<FlowTargetData> flowTargetData)
    {
      var FlowTargetData2 = new List<FlowTargetInfo>();
      foreach (FlowTargetData data in flowTargetData)
      {
        FlowTargetData2.Add(new FlowTargetInfo(data));
      }
      return FlowTargetData2;
    }

    /// <summary>
    /// Pairs one flow target with the tool config parsed from its precondition XML; ConfigData
    /// stays null until RunAnalysis assigns it.
    /// </summary>
    private class FlowTargetInfo
    {
      private FlowTargetData flowTargetData;

      public CodeAnalysisToolConfigData ConfigData { get; set; }

      public FlowTargetInfo(FlowTargetData flowTargetData)
      {
        this.flowTargetData = flowTargetData;
      }
      /// <summary>
      /// True whenever a matching precondition was found, including the error config substituted
      /// when parsing throws.
      /// </summary>
      public bool NeedsAnalysis
      {
        get { return this.ConfigData != null; }
      }

      public List<String> ExcludedProjects
      {
        get
        {
          // If config data is null, needs analysis will be false
          // so this method shouldn't be called
          if (ConfigData != null)
            return new List<String>(ConfigData.ExcludedProjects);
          return new List<String>(0);
        }
      }
      public string GetPrecondtionsXML()
      {
        return this.flowTargetData.PreCondtionXML;
      }

      public List<TreeItem> GetChangeSets()
      {
        return this.flowTargetData.GetChangeSets();
      }

      public String RepositoryURL
      {
        get { return flowTargetData.RepositoryURL; }
      }

      public String ProjectAreaName
      {
        get { return flowTargetData.ProjectAreaName; }
      }

      public String ProjectAreaId
      {
        get { return flowTargetData.ProjectAreaId; }
      }

      /// <summary>
      /// A target without config has no analysis precondition, so it never blocks an override.
      /// </summary>
      public Boolean IsOverrulable
      {
        get { return this.ConfigData == null || this.ConfigData.IsOverrulable; }
      }
    }

    /// <summary>
    /// ANDs IsOverrulable over all targets: one non-overrulable target makes this false, and an
    /// empty or null list gives true.
    /// </summary>
    public bool CanOverride
    {
      get
      {
        bool canOverride = true;
        if (this.flowTargets != null)
        {
          foreach (FlowTargetInfo targetInfo in this.flowTargets)
            canOverride &= targetInfo.IsOverrulable;
        }
        return canOverride;
      }
    }

    /// <summary>
    /// Always returns true; no condition is checked here.
    /// </summary>
    internal Boolean ShouldRunCodeAnalysis()
    {
      return true;
    }

    /// <summary>
    /// Returns null when no precondition element carries PRECONDITION_ID, so the target is skipped.
    /// If several match, the last one's tool config wins because configData is overwritten in the
    /// loop.
    /// </summary>
    private static CodeAnalysisToolConfigData ParseXmlAndGetData(String xmlData, String repoName, String paName)
    {
      CodeAnalysisToolConfigData configData = null;
      bool isOverrulable = true;
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, the parser does not fetch external resources referenced by the XML.
        xmlDoc.XmlResolver = null;
        xmlDoc.InnerXml = xmlData;

        XmlNodeList precondtionNodeList = xmlDoc.GetElementsByTagName("jp06:precondition");
        foreach (XmlElement curr in precondtionNodeList)
        {
          XPathNavigator xpathNavigator = curr.CreateNavigator();
          if (xpathNavigator != null)
          {
            String id = xpathNavigator.GetAttribute("id", curr.NamespaceURI);
            if (PRECONDITION_ID.Equals(id))
            {
              // TryParse sets its out value to false on failure, so a missing or non-boolean
              // overrulable attribute makes the target non-overrulable.
              bool.TryParse(xpathNavigator.GetAttribute("overrulable",curr.NamespaceURI), out isOverrulable);
              XmlNode node = curr.FirstChild;
              // parse tool XML
              XmlDocument toolData = new XmlDocument();
              toolData.XmlResolver = null;
              // The tool configuration is stored as text inside the precondition's first child and
              // is parsed as a second XML document.
              toolData.InnerXml = CodeAnalysisUtil.PreProcessArgumentXml(node.InnerText);
              if (toolData.DocumentElement != null && toolData.DocumentElement.FirstChild != null)
              {
                XmlNode toolDataNode = toolData.DocumentElement.FirstChild;
                if (toolDataNode != null)
                {
                  XPathNavigator toolTypeNav = toolDataNode.CreateNavigator();
                  if (toolTypeNav != null)
                  {
                    String toolTypeId = toolTypeNav.GetAttribute("id", toolDataNode.NamespaceURI);
                    // get the tool
                    configData = CodeAnalysisFactory.DefaultInstance.GetConfigData(toolTypeId, isOverrulable, toolData.DocumentElement.InnerXml);
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Any exception from either parse or from the factory lands here.
        RTCTrace.Msg(System.Diagnostics.TraceLevel.Error, String.Format("Error parsing the precondition xml for project area {0} in repository {1} having xml {2}", paName, repoName, xmlData));

        // Substitutes a config carrying an ERROR advice that names the project area and
        // repository. Because the result is not null, the target still counts as needing analysis.
        // isOverrulable keeps whatever value was set before the failure.
        DummyErrorConfigData errorConfigData = (DummyErrorConfigData)CodeAnalysisFactory.DefaultInstance.GetConfigData("com.ibm.team.com.vs.tool.AlwaysError", isOverrulable, null);
        errorConfigData.AddAddvise(new SubOperationData(String.Empty)
        {
          Severity = Severity.ERROR,
          Message = FilesystemUIResources.ErrorAnalysisMessage,
          Problem = FilesystemUIResources.FailedReadingProcessConfiguration,
          Data = null,
          Reason = String.Format(FilesystemUIResources.FailedReadingProcessConfMsg, paName, repoName)
        });
        configData = errorConfigData;
      }
      return configData;
    }

    /// <summary>
    /// Targets whose repository URL has no known ITeamRepository are skipped without producing
    /// advice.
    /// </summary>
    internal bool RunAnalysis()
    {
      Advises = new List<SubOperationData>(1);
      if (this.flowTargets != null)
      {
        foreach (FlowTargetInfo targetInfo in this.flowTargets)
        {
          // Get the ITeamRepository for the projectarea we're analysing
          ITeamRepository repo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(targetInfo.RepositoryURL);
          if (repo != null)
          {
            // Re-parsed on every run, so CanOverride and NeedsAnalysis follow the most recent
            // parse.
            targetInfo.ConfigData = ParseXmlAndGetData(targetInfo.GetPrecondtionsXML(), repo.ConnectionInfo.Name, targetInfo.ProjectAreaName);
            // if the workspace has any projects effected in the changeset to be delivered and it needs analysis then we run analysis
            if (targetInfo.NeedsAnalysis)
            {
              // Analysis runs only when at least one affected project remains after excluded
              // projects are removed.
              ProjectInfo[] projects = FlowTargetAnalyzer.GetEffectedProjects(this.scmProvider, targetInfo.GetChangeSets(), targetInfo.ExcludedProjects);
              if (projects != null && projects.Length > 0)
              {
                List<SubOperationData> analysisResults = CodeAnalysisFactory.DefaultInstance.Analyse(projects, targetInfo.ConfigData, targetInfo.ConfigData.ToolID);
                if (analysisResults != null && analysisResults.Count > 0)
                  this.Advises.AddRange(analysisResults);
              }
            }
          }
        }
      }
      // Success means no advice at all, so a single warning-level result also makes this false.
      this.Success = (this.Advises.Count == 0);
      return this.Success;
    }
  }
}
