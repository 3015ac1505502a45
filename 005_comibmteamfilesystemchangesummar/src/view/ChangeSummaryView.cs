using System;
using System.Windows.Controls;
using System.Windows.Data;
using com.ibm.team.filesystem.changesummary.merges;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.changesummary.view
{
    /// <summary>
    /// The view of the change summary's tool window: a message until change sets are given, then
    /// the files they change (by component and folder) with, in the details pane, the change of
    /// each change set to the selected file.
    /// </summary>
    public class ChangeSummaryView : UserControl
    {
        private readonly ChangeSummaryInitialPage initialPage = new ChangeSummaryInitialPage();
        private ChangeSummaryContentControl contentControl;

        public event EventHandler<CaptionArgs> CaptionSet;

        public ChangeSummaryView()
        {
            DataModel = new ChangeSummaryViewModel();
            DataModel.LoadedPage = ChangeSummaryPage.InitialPage;
            Content = initialPage;
        }

        public ChangeSummaryViewModel DataModel { get; private set; }

        /// <summary>
        /// Shows what the change sets change; false when they are not valid or a summary is
        /// still being computed.
        /// </summary>
        public bool ShowChangeSummary(ChangeSetWrapper[] changeSets)
        {
            if (contentControl == null)
            {
                contentControl = new ChangeSummaryContentControl(this);
                contentControl.dependencyGraphColumn.DisplayMemberBinding = new Binding { Converter = DependencyGraphConverter.Instance };
            }
            Content = contentControl;
            DataModel.LoadedPage = ChangeSummaryPage.ResultPage;
            return contentControl.ShowChangeSummary(changeSets, false);
        }

        public void OnCaptionSet(string caption)
        {
            EventHandler<CaptionArgs> handler = CaptionSet;
            if (handler != null)
            {
                handler(this, new CaptionArgs(caption));
            }
        }
    }
}
