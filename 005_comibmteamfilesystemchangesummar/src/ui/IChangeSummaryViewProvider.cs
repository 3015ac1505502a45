/*
 * Declares a contract for objects that can hand out both the change summary tool window and the
 * change summary view, so callers reach both through one reference.
 */
using com.ibm.team.filesystem.changesummary.view;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common;
using Microsoft.VisualStudio.PlatformUI;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

using MessageBox = System.Windows.Forms.MessageBox;
using Point = System.Drawing.Point;

namespace com.ibm.team.filesystem.changesummary.ui {
    public interface IChangeSummaryViewProvider {
        ChangeSummaryViewToolWindow GetChangeSummaryToolWindow();

        ChangeSummaryView GetChangeSummaryView();
    }

}
