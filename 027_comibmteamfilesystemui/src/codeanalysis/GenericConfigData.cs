/*
 * Holds the settings of a command-line analysis tool, read from the attributes of the config XML's
 * root element. ParseXML runs inside the constructor, so every property is fixed once construction
 * finishes. Excluded project names come from a comma-separated attribute, and the arguments
 * attribute is passed through CodeAnalysisUtil before being stored.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using com.ibm.team.foundation.core.codeanalysis;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;

namespace com.ibm.team.filesystem.ui.codeanalysis
{
  class GenericConfigData : CodeAnalysisToolConfigData
  {
    private readonly string configXML;

    private string toolHome;
    private string toolName;
    private string[] excludedProjects;
    private string toolArguments;
    private string command;

    /// <summary>
    /// The XML is parsed immediately, so construction never fails on bad XML; errors are only
    /// traced.
    /// </summary>
    public GenericConfigData(bool overrulable, string configXML)
      : base(overrulable)
    {
      this.configXML = configXML;
      this.ParseXML();
    }

    private void ParseXML()
    {
      try
      {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.InnerXml = configXML;

        XPathNavigator navigator = xmlDoc.DocumentElement.CreateNavigator();
        // GetAttribute returns an empty string, not null, when the attribute is absent.
        this.toolName = navigator.GetAttribute("name",xmlDoc.NamespaceURI);
        this.toolHome = navigator.GetAttribute("home",xmlDoc.NamespaceURI);
        this.excludedProjects = GetProjects(navigator.GetAttribute("excludeprojects",xmlDoc.NamespaceURI));
        this.toolArguments = CodeAnalysisUtil.GetArguments(navigator.GetAttribute("arguments",xmlDoc.NamespaceURI));
        this.command = navigator.GetAttribute("command",xmlDoc.NamespaceURI);
      }
      catch (Exception ex)
      {
        // Fields assigned before the exception keep their values and the rest stay null; for
        // example, a failure while loading the XML leaves every property null.
        RTCTrace.Msg(TraceLevel.Error, "Error Parsing Generic tool data");
        RTCTrace.Msg(TraceLevel.Error, "Exception :" + ex);
      }
    }

    /// <summary>
    /// A null or empty attribute yields an empty array. Otherwise empty entries are dropped but
    /// names are not trimmed, so "A,,B" gives ["A","B"] and "A, B" gives ["A"," B"].
    /// </summary>
    private static string[] GetProjects(string attribute)
    {
      if (String.IsNullOrEmpty(attribute))
        return new string[0];
      return attribute.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    }

    public override string ToolID
    {
      get
      {
        // Constant for every instance, whatever the XML contains.
        return "com.ibm.team.scm.vsclient.generic";
      }
    }

    public override string ToolHome
    {
      get
      {
        return this.toolHome;
      }
    }

    public override string Command
    {
      get
      {
        return this.command;
      }
    }

    public override string ToolName
    {
      get { return this.toolName; }
    }

    public override string Arguments
    {
      get { return this.toolArguments; }
    }

    public override string[] ExcludedProjects
    {
      get { return this.excludedProjects; }
    }
  }
}
