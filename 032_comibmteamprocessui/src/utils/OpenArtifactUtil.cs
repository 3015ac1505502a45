/*
 * Opens an artifact URL by offering it first to the registered URL listeners, and falls back to
 * the web UI only when no listener handles it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.process.ui.utils;
using com.ibm.team.process.ui.wizards;
using com.ibm.team.repository.client;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.RTC.NET.diagnostic;


namespace com.ibm.team.process.ui.utils
{
    /// <summary>
    /// Utility class for opening an artifact.
    /// </summary>
    public class OpenArtifactUtil
    {
        public static void OpenArtifact(DependencyObject dObj, string url)
        {
            // A null or empty URL does nothing; any exception from the listeners or the web UI is
            // traced at error level instead of being thrown to the caller.
            if (!string.IsNullOrEmpty(url))
            {
                try
                    {
                     bool handledByListeners = OpenUrlListenerRegistry.DefaultInstance.NotifyListeners(dObj, url);
                     if (!handledByListeners)
                         WebUIUtils.OpenInWebUI(url);
                    
                    }
                    catch (Exception e)
                    {
                        RTCTrace.Msg(TraceLevel.Error, e.Message);
                    }
                }
        }
    }
}
