/*
 * Declares one check, Matches, that answers true or false for a repository URL paired with a URI
 * string.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;
using com.ibm.team.repository.client;
using com.ibm.team.process.ui.web;
using com.ibm.team.repository.common;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.process.common;

namespace com.ibm.team.process.ui.events
{
    public interface  WebBrowserClickEventKeyMatcher
    {
        bool Matches(String repositoryURL, String uri);
    }
}
