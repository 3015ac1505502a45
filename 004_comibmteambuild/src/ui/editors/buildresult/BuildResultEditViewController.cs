/*
 * Runs the read-only editor for one build result. OpenEditor asks the editor manager for a
 * controller keyed by the result's item id and either shows the open one or builds a new tabbed
 * editor for it. The fetch overrides read the result again by item id from its repository and keep
 * the fresh copy. DisplayInitialEditData then disposes the old tabs and builds four new ones
 * around one shared BuildResultEditorData. Tabs call back through the IBuildResultEditor members,
 * which find a tab by its Key.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.data;
using com.ibm.team.build.resources;
using com.ibm.team.build.util;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.editors;
using com.ibm.team.repository.client;

namespace com.ibm.team.build.ui.editors.buildresult
{
    /// <summary>
    /// The build result editor: the result's activities, logs, tests and work items, each in a tab
    /// that fetches its part once the result has been read. While the build is pending or in
    /// progress, a hint at the top offers to read it again.
    /// </summary>
    public class BuildResultEditViewController : RtcEditViewController, IBuildResultEditor
    {
        /// <summary>
        /// GetController is given this factory so the editor manager can make a controller when
        /// none is open for the id; the constructor is private, so outside the class a controller
        /// is made only through it.
        /// </summary>
        private class Factory : IRtcEditViewControllerFactory
        {
            public RtcEditViewController CreateController(DependencyObject parent, string uniqueFileName, uint uniqueDocumentId, bool newArtifact)
            {
                return new BuildResultEditViewController(parent, uniqueFileName, uniqueDocumentId, newArtifact);
            }
        }

        /// <summary>
        /// OpenEditor sets this before the editor is created, and each non-null fetch replaces it;
        /// EditedArtifactId, GetCaption and FetchEditDataOperation all dereference it.
        /// </summary>
        private BuildResultWrapper result;
        /// <summary>
        /// Holds the tabs of the latest display only; Cleanup disposes them and empties the list.
        /// </summary>
        private readonly List<BuildEditorContributionTab> tabs = new List<BuildEditorContributionTab>();
        /// <summary>
        /// Made in LayoutEditor; DisplayInitialEditData calls ShowHint or HideHint on it without a
        /// null check.
        /// </summary>
        private BuildEditorUpdateHintControl hint;

        private BuildResultEditViewController(DependencyObject parent, string uniqueFileName, uint documentId, bool newFlag)
            : base(parent, uniqueFileName, documentId, newFlag)
        {
        }

        /// <summary>
        /// Opens the editor on the build result, or shows it if it is open already.
        /// </summary>
        public static void OpenEditor(DependencyObject parent, BuildResultWrapper result)
        {
            bool exists;
            // When a controller for this item id is already registered, exists comes back true and
            // the cast yields that controller, so the passed result is not used.
            BuildResultEditViewController controller = (BuildResultEditViewController)RtcEditorManager.DefaultInstance.GetController(parent, result.ItemId, out exists, new Factory());
            if (exists)
            {
                controller.ShowEditor();
                return;
            }
            // The result must be stored before CreateTabbedEditor, because GetCaption reads it for
            // the caption.
            controller.result = result;
            controller.CreateTabbedEditor(controller.GetCaption(), BuildUtil.GetResultIcon(result), result);
        }

        protected override string EditedArtifactId
        {
            get { return result.ItemId; }
            // The setter discards its value; the id always comes from the current result.
            set { }
        }

        public override string GetCaption()
        {
            return String.Format(BuildUIResources.BuildResultEditorCaption, result.BuildDefinitonId, result.Label);
        }

        protected override void LayoutEditor()
        {
            hint = new BuildEditorUpdateHintControl();
            AddCustomInfoPanel(hint);
        }

        protected override object FetchEditDataOperation(object arg, IProgressMonitor monitor)
        {
            // Looks the repository up by the result's URL on each call and reads the result by
            // item id, so a refresh sees the build's current state.
            return BuildClient.DefaultInstance.GetBuildResultWrapper(TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(result.RepositoryURL), result.ItemId, monitor);
        }

        protected override void FetchEditDataCompleted(object arg, object fetched, bool isCancelled, Exception error)
        {
            // A null fetch leaves the previous result in place, so the display and caption still
            // have one to read.
            if (fetched != null)
            {
                result = (BuildResultWrapper)fetched;
            }
            base.FetchEditDataCompleted(arg, fetched, isCancelled, error);
        }

        /// <summary>
        /// Makes the tabs anew from the result as read and lets each fetch its data.
        /// </summary>
        protected override void DisplayInitialEditData()
        {
            // Disposing and dropping the previous tabs first keeps a refresh from leaving the old
            // tabs in the list next to the new ones.
            Cleanup();
            editor.ClearTabs();
            SetEditHeader(GetCaption());
            // For example, a pending or running build gets the hint with Refresh as its action,
            // which reads the result again; a finished build hides it.
            if (BuildResultWrapper.IsPending(result) || BuildResultWrapper.InProgress(result))
            {
                hint.ShowHint(BuildUIResources.BuildNotCompletedHint, Refresh);
            }
            else
            {
                hint.HideHint();
            }
            // All four tabs share this one data object, which holds the result and the view
            // objects they fill.
            BuildResultEditorData data = new BuildResultEditorData(this, result);
            tabs.Add(new ActivitiesTab(data));
            tabs.Add(new LogContributionTab(data));
            tabs.Add(new TestsContributionTab(data));
            tabs.Add(new WorkItemTab(data));
            foreach (BuildEditorContributionTab tab in tabs)
            {
                // Each tab is added under its Key, the key that SetTabItemHeader and
                // OnTabCompletedLoadingEvent later use to find it.
                AddTab(tab.Key, tab);
                tab.Initialize();
            }
        }

        /// <summary>
        /// The result editor changes nothing, so there is nothing to save.
        /// </summary>
        protected override object RunSaveOperation(object arg, IProgressMonitor monitor)
        {
            return null;
        }

        protected override void Cleanup()
        {
            foreach (BuildEditorContributionTab tab in tabs)
            {
                tab.Dispose();
            }
            tabs.Clear();
        }

        public void AddBuildContributionViewObject(BuildContributionViewObject ob)
        {
            // The extra tab is not put in the tabs list, so Cleanup never disposes it.
            URLListViewControl list = new URLListViewControl();
            list.Initialize(ob.Items);
            AddTab(ob.Name, list);
        }

        public Dispatcher GetDispatcher()
        {
            return CurrentDispatcher;
        }

        public void SetTabItemHeader(string key, string header)
        {
            // A key with no tab is ignored.
            if (editor.GetTabItem(key) != null)
            {
                editor.GetTabItem(key).Header = header;
            }
        }

        /// <summary>
        /// A tab that found nothing to show is hidden.
        /// </summary>
        public void OnTabCompletedLoadingEvent(object sender, EventArgs e)
        {
            // A sender that is not a contribution tab is ignored; a tab whose ShouldDisplayTab
            // returns false is collapsed, not removed.
            BuildEditorContributionTab tab = sender as BuildEditorContributionTab;
            if (tab != null)
            {
                editor.ChangeTabVisibility(tab.Key, tab.ShouldDisplayTab() ? Visibility.Visible : Visibility.Collapsed);
            }
        }
    }
}
