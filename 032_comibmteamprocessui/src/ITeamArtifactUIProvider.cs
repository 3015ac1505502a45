using System;

using System.Runtime.InteropServices;
using System.Windows;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System.Web;


using com.ibm.team.process.ui.usercontrols.tabs.@internal;

using com.ibm.team.process.ui.preferences;
using com.ibm.team.foundation.common.text;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using com.ibm.team.process.ui.events;
using mshtml;
using com.ibm.team.repository.client.json;
using com.ibm.team.process.ui.usercontrols.bar;
using com.ibm.team.process.client.util;
using com.ibm.team.process.client.provider;
using com.ibm.team.process.community.common;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.json;
using com.ibm.team.process.ui.usercontrols.bar.options;
using com.ibm.team.process.ui.usercontrols.sheet;
using com.ibm.team.process.common.advice.runtime;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common.query;
using com.ibm.team.repository.common.query.ast;
using com.ibm.team.repository.common.content;
using com.ibm.team.repository.common.query.dto;
using com.ibm.team.repository.common.@internal;
using com.ibm.team.repository.service;
using com.ibm.team.repository.client;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.themes;
using com.ibm.team.process.ui.usercontrols.grid;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.usercontrols.sheet.internalimpl;
using com.ibm.team.repository.common.json.util;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.ui.web;


/// ==============================================================
// NOTE: changing this interface requires rebuilding VS package
// ==============================================================

namespace com.ibm.team.process.ui
{
    /// <summary>
    /// This interface is exposed to COM under a fixed GUID, so adding, removing or reordering
    /// members breaks callers that are bound to the existing layout.
    /// </summary>
    [ComVisible(true)]
    [Guid("745EE0CF-D25D-4fbc-9F8B-65375DC9875D")]
    public interface ITeamArtifactUIProvider
    {
        void ShowTeamArtifactsToolWindow();
    }
}
