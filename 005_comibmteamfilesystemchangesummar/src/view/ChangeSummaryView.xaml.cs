/*
 * Lists the two pages of the change summary view, an initial page and a result page, as a plain
 * enum with no explicit values.
 */
using com.ibm.team.filesystem.changesummary.data;

using com.ibm.team.filesystem.ui;
using com.ibm.team.process.client;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.util;

using com.ibm.team.scm.common;
using com.ibm.team.scm.common.rest;
using com.ibm.team.scm.rich.rest.dto;
using Microsoft.VisualStudio.PlatformUI;

using Microsoft.VisualStudio.Shell.Interop;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using FontStyle = System.Drawing.FontStyle;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.Forms.MessageBox;
using Timer = System.Timers.Timer;

namespace com.ibm.team.filesystem.changesummary.view {
    /// <summary>
    /// each child UI
    /// </summary>
    internal enum ChangeSummaryPage {
        /// <summary>
        /// As the first member this is 0, so a field of this type that is never assigned reads as
        /// InitialPage.
        /// </summary>
        InitialPage,
        ResultPage
    }
}
