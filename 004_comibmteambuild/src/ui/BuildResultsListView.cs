/*
 * Shows one build definition's results in a sortable grid where several rows can be selected at
 * once. ShowBuildResults stores the definition and tag, raises CaptionSet with a title, then calls
 * Refresh. Refresh fetches the rows away from the UI thread through an OperationRunner. It puts
 * them in the grid only if that definition and tag are still the ones shown when the fetch ends.
 * Result update events from BuildsEventMediator queue another Refresh on the dispatcher. Double
 * click and the context menu both act on the selected BuildResultViewObject rows, through their
 * Wrapper.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.data;
using com.ibm.team.build.events;
using com.ibm.team.build.resources;
using com.ibm.team.build.ui.editors.buildresult;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.registry;

namespace com.ibm.team.build.ui
{
    /// <summary>
    /// The view of the build tool window: the results of a build definition (of those carrying a
    /// tag, after a search), the latest first. A double click opens a result in its editor; the
    /// context menu holds what the parts contribute for build results. The list is read again
    /// when a handler reports a changed result.
    /// </summary>
    public class BuildResultsListView : UserControl
    {
        /// <summary>
        /// The view's state, set by ShowBuildResults. While definition is null, Refresh returns at
        /// once and the grid stays empty.
        /// </summary>
        private readonly SortableListView list = new SortableListView();
        private BuildDefinitionWrapper definition;
        private string tag;

        /// <summary>
        /// Raised with the title of what the view shows.
        /// </summary>
        public event EventHandler<CaptionArgs> CaptionSet;

        public BuildResultsListView()
        {
            GridView view = new GridView();
            // Each column binds by name to a property of the row objects, which are the
            // BuildResultViewObject items that Refresh loads, so these names must match that
            // type's properties.
            AddColumn(view, BuildUIResources.Column_Status, "Status");
            AddColumn(view, BuildUIResources.Column_Label, "Label");
            AddColumn(view, BuildUIResources.Column_State, "State");
            AddColumn(view, BuildUIResources.Column_Started, "Started");
            AddColumn(view, BuildUIResources.Column_Duration, "Duration");
            AddColumn(view, BuildUIResources.Column_Tags, "Tags");
            AddColumn(view, BuildUIResources.Column_Engine, "Engine");
            AddColumn(view, BuildUIResources.Column_Requestor, "Requestor");
            list.View = view;
            list.SelectionMode = SelectionMode.Extended;
            // An empty menu is set here so that ContextMenuOpening fires at all. Its items are
            // rebuilt on every opening.
            list.ContextMenu = new ContextMenu();
            list.MouseDoubleClick += OnMouseDoubleClick;
            list.ContextMenuOpening += OnContextMenuOpening;
            Content = list;
            BuildsEventMediator.DefaultInstance.ResultUpdateEvent += OnResultUpdate;
        }

        private static void AddColumn(GridView view, string header, string property)
        {
            view.Columns.Add(new GridViewColumn { Header = header, DisplayMemberBinding = new Binding(property) });
        }

        public void ShowBuildResults(BuildDefinitionWrapper definition, string tag)
        {
            this.definition = definition;
            this.tag = tag;
            // Reading the event into a local lets the null check and the call see the same
            // delegate.
            EventHandler<CaptionArgs> handler = CaptionSet;
            if (handler != null)
            {
                // A null or empty tag gives the plain title with only definition.Id. Any other tag
                // gives the tagged title with both the id and the tag.
                handler(this, new CaptionArgs(String.IsNullOrEmpty(tag) ? String.Format(BuildUIResources.BuildResultsTitle, definition.Id)
                    : String.Format(BuildUIResources.TaggedBuildResultsTitle, definition.Id, tag)));
            }
            Refresh();
        }

        public void Refresh()
        {
            // The definition and tag are captured before the fetch starts. A later
            // ShowBuildResults then cannot change what this fetch asks for, and the completion can
            // compare them with the current fields.
            BuildDefinitionWrapper shown = definition;
            string shownTag = tag;
            if (shown == null)
            {
                return;
            }
            OperationRunner<BuildDefinitionWrapper, List<BuildResultViewObject>> runner = new OperationRunner<BuildDefinitionWrapper, List<BuildResultViewObject>>(
                new VsStatusbarProgressViewer(Dispatcher, BuildUIResources.FetchingBuildData));
            runner.Run((d, monitor) => BuildResultViewObject.GetResults(d, shownTag, monitor), shown, (d, results, cancelled, error) =>
            {
                if (error != null)
                {
                    ExceptionHandler.Handle(this, BuildUIResources.ToolWindowTitle, BuildUIResources.FetchingBuildDataError, error);
                }
                else if (!cancelled && d == definition && shownTag == tag)
                {
                    list.ItemsSource = results;
                }
            });
        }

        private void OnResultUpdate(object sender, BuildResultUpdateEventArgument e)
        {
            // BeginInvoke queues Refresh on the view's dispatcher without waiting. Each update
            // starts a fresh fetch.
            Dispatcher.BeginInvoke(new Action(Refresh));
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            BuildResultViewObject selected = list.SelectedItem as BuildResultViewObject;
            if (selected != null)
            {
                BuildResultEditViewController.OpenEditor(this, selected.Wrapper);
            }
        }

        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            List<BuildResultWrapper> selected = new List<BuildResultWrapper>();
            foreach (object item in list.SelectedItems)
            {
                // The cast holds because ItemsSource is only ever set to lists of
                // BuildResultViewObject.
                selected.Add(((BuildResultViewObject)item).Wrapper);
            }
            list.ContextMenu.Items.Clear();
            ContextMenuHelper.ContributeItemsToContextMenu(Selection.Create(this, selected), list.ContextMenu);
            // Marking the event handled when nothing was contributed keeps an empty menu from
            // opening.
            e.Handled = list.ContextMenu.Items.Count == 0;
        }
    }
}
