/*
 * Declares a COM-visible interface, fixed by its GUID, with one method that asks for the team
 * artifacts tool window to be shown. The method takes no arguments and returns nothing.
 */
using System;

using System.Runtime.InteropServices;
using System.Windows;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System.Web;



using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.process.ui.events;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.service;
using com.ibm.team.repository.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.ui.web;


/// ==============================================================
// NOTE: changing this interface requires rebuilding VS package
// ==============================================================

namespace com.ibm.team.process.ui
{
    /// <summary>
    /// COM clients locate this interface by the GUID, so a different GUID makes it a different
    /// interface to them.
    /// </summary>
    [ComVisible(true)]
    [Guid("745EE0CF-D25D-4fbc-9F8B-65375DC9875D")]
    public interface ITeamArtifactUIProvider
    {
        void ShowTeamArtifactsToolWindow();
    }
}
