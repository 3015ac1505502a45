/*
 * Shows a small pop-up window near a screen point that lists work items as clickable links with
 * icons. ShowToolTip places the window inside the primary screen's working area, builds a flow
 * document of links, hooks up mouse events and starts a two-second close timer. The timer fires
 * off the UI thread and marshals CloseHover to the dispatcher. Mouse entry stops the timer, while
 * mouse leave, deactivation or the close buttons close the window at once. The shared closed flag
 * keeps CloseHover from calling Close a second time.
 */
namespace com.ibm.team.workitem.ui.teamdashboard.view
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using com.ibm.team.repository.client;
    using com.ibm.team.repository.common;
    using com.ibm.team.repository.client.internalimpl;
    using com.ibm.team.workitem.common.expression;
    using com.ibm.team.workitem.common.model;
    using com.ibm.team.workitem.client;
    using com.ibm.team.workitem.ui.utils;
    using System.Timers;
    using com.ibm.team.RTC.NET.diagnostic;
    using System.Diagnostics;
    using com.ibm.team.workitem.common;
    using com.ibm.team.foundation.core.operationrunner;

    /// <summary>
    /// Interaction logic for WorkitemsGlimpseView.xaml
    /// </summary>
    public partial class WorkitemsGlimpseView : Window
    {
        /// <summary>
        /// Hyperlink styled like plain text: no underline, black, 11pt light Verdana. It keeps the
        /// repository uid and the work item id as strings and only parses the id when clicked.
        /// </summary>
        private class WorkitemLink : Hyperlink
        {
            private readonly string repositoryUid;
            private string workitemId;

            public WorkitemLink(Inline inline, string repositoryUid, string workitemId): base(inline)
            {
                this.repositoryUid = repositoryUid;
                this.workitemId = workitemId;           
                this.TextDecorations = null;
                this.FontSize = 11;
                this.Foreground = new SolidColorBrush(Colors.Black);
                this.FontFamily = new FontFamily("Verdana");
                this.FontWeight = FontWeights.Light;
            }
            /// <summary>
            /// Finds the repository by uid and opens the work item only if the repository is found
            /// and the id parses as an int. A non-numeric id such as "12a" does nothing. Exceptions
            /// are traced instead of escaping the click handler.
            /// </summary>
            protected override void OnClick()
            {
                try
                {
                    ITeamRepository teamRepositoryById = TeamRepositoryClient.DefaultInstance.GetTeamRepositoryById(this.repositoryUid);
                    if(teamRepositoryById != null  && !string.IsNullOrEmpty(workitemId))
                    {
                        int parsedId;
                        if(int.TryParse(this.workitemId, out parsedId))
                        {
                            WorkItemsUIUtil.OpenWorkItem(parsedId,teamRepositoryById);
                        }
                    }
                }
                catch(Exception ex)
                {
                    RTCTrace.Msg(TraceLevel.Error,"Error Executing Open workitem from MyDashboard tool tip " + ex);
                }
            }

        }
        /// <summary>
        /// Several events can call CloseHover (timer, mouse leave, deactivation, buttons), so this
        /// flag stops the window from being closed twice.
        /// </summary>
        private bool closed = false;
        /// <summary>
        /// Created in ShowToolTip. MouseEnter and CloseHover dereference it, so ShowToolTip must
        /// run before those handlers fire.
        /// </summary>
        private System.Timers.Timer closeTimer;

        public WorkitemsGlimpseView()
        {
            InitializeComponent();
            // Only Deactivated is wired here. Loaded and the mouse handlers are attached in
            // ShowToolTip.
            Deactivated += WorkitemsGlimpseViewDeactivated;
        }
        /// <summary>
        /// Positions the window on screen and shows the given work items.
        /// </summary>
        /// <param name="wiList">Workitems List.</param>
        /// <param name="startUpLoc">Start up location for the window.</param>
        public void ShowToolTip(List<MultipleQuerySectionDataModel.ResultRowDTOExt> wiList, Point startUpLoc)
        {
            // The working area excludes the taskbar, and only the primary screen is considered.
            System.Drawing.Rectangle SS = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;

            double width = startUpLoc.X;
            // If the window would pass the right edge, it flips to the left of the point. For
            // example, X=1800, Width=300, Right=1920 gives 2100 > 1920, so Left = 1800-300-10 =
            // 1490.
            if (width + Width > SS.Right)
            {
                width = width - Width - 10;
            }
            Left = width;

            double top = startUpLoc.Y;
            // If the window would reach the bottom, it is placed above the point. For example,
            // Y=900, Height=250, screen height 1040 gives Top = |900-250| = 650. Abs keeps Top
            // non-negative when Height exceeds Y.
            if (top + Height >= SS.Height)
            {
                top = Math.Abs(top - Height);
            }
            Top = top;

            InitializeWorkitemCollection(wiList);
            Visibility = Visibility.Visible;
            Loaded += WorkitemsGlimpseViewLoaded;
            MouseLeave += WorkitemsGlimpseViewMouseLeave;
            MouseEnter += WorkitemsGlimpseViewMouseEnter;
            
            Focus();
            // The window closes after 2000 ms unless the mouse enters it first. The Elapsed
            // handler runs on a thread-pool thread.
            closeTimer = new System.Timers.Timer(2000);
            closeTimer.Enabled = true;
            closeTimer.Elapsed += new ElapsedEventHandler(CloseTimerElapsed);
            closeTimer.Start();
        }

        /// <summary>
        /// Sets cursor postion.
        /// </summary>
        /// <param name="sender">Source</param>
        /// <param name="e">Event Args</param>
        private void WorkitemsGlimpseViewLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Moves the pointer to the window's centre, so the pointer is over the window once
                // it is shown.
                SetCursorPos((int)(Left + Width / 2), (int)(Top + Height / 2));
            }
            catch (Exception ex)
            {
                RTCTrace.Exception(ex);
            }
        }

        public static void SetCursorPos(int x, int y)
        {
            System.Windows.Forms.Cursor.Position = new System.Drawing.Point(x, y);
        }
        /// <summary>
        /// Stops the timer and closes the window.
        /// </summary>
        /// <param name="sender">Source</param>
        /// <param name="e">Event Args</param>
        private void CloseTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stops the timer so it does not fire again. Close is queued on the dispatcher because
            // window methods must run on the UI thread.
            closeTimer.Stop();
            this.Dispatcher.BeginInvoke(new System.Action(CloseHover), null);
        }
        /// <summary>
        /// Stops the timer
        /// </summary>
        /// <param name="sender">Source</param>
        /// <param name="e">Event Args</param>
        void WorkitemsGlimpseViewMouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is inside, the window stays open until the mouse leaves or the
            // window is deactivated.
            closeTimer.Stop();
        }
        void WorkitemsGlimpseViewMouseLeave(object sender, MouseEventArgs e)
        {
            CloseHover();
        }
        /// <summary>
        /// Closes window when focus moves away from window.
        /// </summary>
        /// <param name="sender">Source</param>
        /// <param name="e">Event Args</param>
        void WorkitemsGlimpseViewDeactivated(object sender, EventArgs e)
        {
            CloseHover();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Marks closes not started by CloseHover, so a later CloseHover call skips Close.
            closed = true;
            base.OnClosing(e);
        }
        /// <summary>
        /// Closes window.
        /// </summary>
        public void CloseHover()
        {
            try
            {
                if (!closed)
                {
                    // Set before Close, because Close raises OnClosing and may raise other events
                    // that call CloseHover again.
                    closed = true;
                    closeTimer.Dispose();
                    base.Close();
                }
            }
            catch (Exception ex)
            {
                RTCTrace.Exception(ex);
            }
        }
        /// <summary>
        /// Moves the window on mouse down.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Mouse event arg.</param>
        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, so it only works from this
            // mouse-down handler.
            DragMove();
        }
        /// <summary>
        /// Initiates the collection.
        /// </summary>
        /// <param name="itemsToDisplay">Items to display.</param>
        private void InitializeWorkitemCollection(IEnumerable<MultipleQuerySectionDataModel.ResultRowDTOExt> itemsToDisplay)
        {
            FlowDocument flowDocument = new FlowDocument();
            Paragraph linkPara = new Paragraph();
            // Null entries and entries without a row are skipped. Each item adds an optional icon,
            // a link whose text is the summary label with a leading space, and two line breaks.
            foreach (MultipleQuerySectionDataModel.ResultRowDTOExt workItem in itemsToDisplay)
            {
                if (workItem != null && workItem.row != null)
                {
                    WorkitemLink link = new WorkitemLink(new Run(string.Format(" {0}", workItem.row.Labels[workItem.indexOfSummary])), workItem.repositoryId, workItem.row.Id);
                    // An icon index outside IconUrls passes null here instead of indexing out of
                    // range.
                    Image workitemIcon = WorkItemImagePool.GetImageFromIconUrl(workItem.indexOfWorkitemIcon  >= 0 && workItem.indexOfWorkitemIcon < workItem.row.IconUrls.Length ?
                        ImageLocationFetcher.GetImageLocation(workItem.row.IconUrls[workItem.indexOfWorkitemIcon], null, null) : null);
                    if (workitemIcon != null)
                    {
                        // Icons are forced to 16x16 so they line up with the text.
                        workitemIcon.Height = workitemIcon.Width = 16;
                        linkPara.Inlines.Add(workitemIcon);
                    }
                    linkPara.Inlines.Add(link);
                    linkPara.Inlines.Add(new LineBreak());
                    linkPara.Inlines.Add(new LineBreak());
                }
            }
            // All items share one paragraph, which replaces any previous document in the viewer.
            flowDocument.Blocks.Add(linkPara);
            toolTipviewer.Document = flowDocument;
        }

        /// <summary>
        /// Same effect as OnCloseClicked. Both go through CloseHover, so the closed guard applies.
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            CloseHover();
        }
        /// <summary>
        /// Event handler for close button clicked.
        /// </summary>
        /// <param name="sender">Source.</param>
        /// <param name="e">Routed Event.</param>
        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            CloseHover();
        }
    }
}
