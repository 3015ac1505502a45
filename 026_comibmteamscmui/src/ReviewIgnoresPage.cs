/*
 * Runs a wizard step that reads the ignore rules in every .jazzignore file under each share root,
 * lists them, and shows a tree of each root with matched folders and files in red. When the page
 * loads, it creates the root nodes and runs ComputeInitialPatternList through an OperationRunner.
 * The results fill PatternList before the collection-changed handler is attached, so the first
 * fill does not rebuild the tree once per item. After that, each add or remove on PatternList,
 * from the Remove button or the Ignore dialog, re-evaluates the whole tree and reapplies the
 * show-all or show-ignored filter. Finish writes the list back as ignore files for the share roots
 * and returns the wizard output, while Cancel returns no data.
 */
namespace com.ibm.team.scm.ui
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using System.Collections.Specialized;
	using System.Windows.Media;
	using System.Diagnostics;
	using System.ComponentModel;


    using com.ibm.team.scm.common;
    using com.ibm.team.scm.client;

    using com.ibm.team.foundation.core.operationrunner;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.client;
    using com.ibm.team.foundation.ui.operationrunner;
    using com.ibm.team.foundation.ui.wpf;
    using com.ibm.team.foundation.core.io;
    using com.ibm.team.foundation.core;
    using com.ibm.team.foundation.core.utils;

    using com.ibm.team.filesystem.client;


    using com.ibm.team.scm.ui.resources;
	using com.ibm.team.scm.ui.util;

	using com.ibm.team.RTC.NET.diagnostic;
	using com.ibm.team.foundation.ui.wizards;

    /// <summary>
    /// Interaction logic for ReviewIgnoresPage.xaml
    /// </summary>
    public partial class ReviewIgnoresPage : OverridePageFunction
    {
        #region Constants

        /// <summary>
        /// Filename for ignore files
        /// </summary>
        private const string JAZZIGNORE_FILE = ".jazzignore";
        /// <summary>
        /// Sort property used when the "Pattern" column header is clicked, because sorting binds to
        /// each pattern's Name property rather than to the header text.
        /// </summary>
        private const string COLUMN_NAME = "Name";

        #endregion

        #region Fields

        private WizardInput wizardInput;
        private IList<String> shareRoots;
        /// <summary>
        /// Maps each share-root path to its top-level tree node, with keys compared by
        /// ResilientPathComparer; every tree rebuild and filter pass walks these entries.
        /// </summary>
        private Hashtable roots = new Hashtable(new ResilientPathComparer());
        
        /// <summary>
        /// Holds a collection of Patterns
        /// </summary>
        public WorkerThreadObservableCollection<Pattern> PatternList = new WorkerThreadObservableCollection<Pattern>();
 
        /// <summary>
        /// Kept in a field so Window_Unloaded can detach the same delegate instance that
        /// Window_Loaded attached.
        /// </summary>
        private NotifyCollectionChangedEventHandler PatternListChangeHandler;

        /// <summary>
        /// The last clicked header and its direction, so that a second click on the same header
        /// flips the order.
        /// </summary>
        private GridViewColumnHeader lastHeader;
        private ListSortDirection lastDirection;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReviewIgnoresPage(WizardInput wizardInput, WizardOutput wizardOutput)
        {
            InitializeComponent();
            patternListView.ItemsSource = PatternList;

            // Output roots win when they are already set; otherwise the input roots are used, and
            // shareRoots below refers to that same list.
            wizardOutput.ShareRoots = wizardOutput.ShareRoots ?? wizardInput.ShareRoots;
            this.DataContext = wizardOutput;

			this.wizardInput = wizardInput;
            shareRoots = wizardOutput.ShareRoots;

			if (wizardInput.ShareFolders)
			{
				this.WindowTitle = SCMUILibraryResources.SHARE_FOLDER_IN_JAZZ_TITLE;
			}

            // Back is available only when the page is not in review mode.
            backButton.IsEnabled = !wizardInput.ReviewIgnores;
        }

        #endregion

        #region Methods

		/// <summary>
		/// Work handed to the OperationRunner in Window_Loaded; it returns the patterns found under
		/// all share roots, grouped in root order.
		/// </summary>
		private IList<Pattern> ComputeInitialPatternList(object nullObject, IProgressMonitor monitor)
		{
			List<Pattern> initialPatterns = new List<Pattern>();
			// Each root counts 10 units: 5 after the file search, 4 after parsing and 1 after
			// merging, so two roots give a total of 20.
			monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.SEARCHING_IGNORE_RULES, 10 * shareRoots.Count);
			try
			{
				foreach (String shareRoot in shareRoots)
				{
					IList<Pattern> patterns = new List<Pattern>();
					IList<Pattern> preserved = new List<Pattern>();
					// Every .jazzignore at any depth under the root is read, and each pattern
					// records the share root and the file it came from.
					String[] filenames = Directory.GetFiles(shareRoot, JAZZIGNORE_FILE, SearchOption.AllDirectories);

					monitor.Worked(5);

					// Picks each brace-delimited value on a line; for "  {*.class} \" the
					// match is "{*.class}", which becomes the rule "*.class".
					Regex regex = new Regex(@"\{[^\}]*\}");

					foreach (String filename in filenames)
					{
						StreamReader sr = new StreamReader(filename);
						String sTypeSuffix = null;
						String sLine = null;
						while ((sLine = sr.ReadLine()) != null)
						{
							// "core.ignore.recursive" also starts with "core.ignore", so it must
							// be tested before the local branch, or recursive rules would be
							// classed as directory-local.
							if (sLine.StartsWith("core.global.ignore") || sLine.StartsWith("core.ignore.recursive"))
							{
								sTypeSuffix = "directory-recursive";
							}
							else if (sLine.StartsWith("core.ignore"))
							{
								sTypeSuffix = "directory-local";
							}
							// The scope comes from the most recent key line, so value lines are
							// read only after a key has been seen. The key line is tested first,
							// so a value on the same line as its key takes that key's scope.
							if (sTypeSuffix != null)
							{
								foreach (Match match in regex.Matches(sLine))
								{
									String sValue = match.Value;
									if (sValue != String.Empty)
									{
										Pattern p = new Pattern(wizardInput.Sandbox, sValue.Trim(new char[] { '{', '}' }), sTypeSuffix, shareRoot, filename);
										patterns.Add(p);
										// In review mode, patterns from a .jazzignore whose folder
										// is in SubDirectoriesList count as preserved; that count
										// only decides whether defaults are added below.
										if (wizardInput.ReviewIgnores && ResilientPath.Contains(wizardInput.SubDirectoriesList, ResilientPath.GetDirectoryName(filename), true))
										{
											preserved.Add(p);
										}
									}
								}
							}
						}
						sr.BaseStream.Close();
					}

					monitor.Worked(4);

					// Defaults are merged in when the root has no rules, or when in review mode
					// none of its rules came from the listed subdirectories; found rules are kept,
					// and only defaults whose Directory lies at or under this root are added.
					if (patterns.Count == 0 || (wizardInput.ReviewIgnores && preserved.Count == 0))
					{
						if (wizardInput.DefaultIgnoreList != null)
						{
							foreach (Pattern p in wizardInput.DefaultIgnoreList)
							{
								if (ResilientPath.IsSameOrChildOf(p.Directory, shareRoot))
								{
									patterns.Add(p);
								}
							}
						}
					}

					initialPatterns.AddRange(patterns);
					monitor.Worked(1);
				}
			}
			finally
			{
				// Done runs even if a directory search or file read throws; the exception still
				// leaves this method.
				monitor.Done();
			}
			return initialPatterns;
		}

		#endregion

		#region EventHandlers

		private void patternListView_ColumnHeaderClicked(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader header = (e.OriginalSource as GridViewColumnHeader);
            if (header != null)
            {
                ListSortDirection direction;
                // Clicking the same header again flips the direction; any other header starts
                // ascending.
                if (header == lastHeader)
                {
                    if (lastDirection == ListSortDirection.Ascending)
                    {
                        direction = ListSortDirection.Descending;
                    }
                    else
                    {
                        direction = ListSortDirection.Ascending;
                    }
                }
                else
                {
                    direction = ListSortDirection.Ascending;
                }
                String columnName = header.Column.Header as String;
                if (columnName == "Pattern")
                {
                    columnName = COLUMN_NAME;
                }
                Sort(columnName, direction);
                lastHeader = header;
                lastDirection = direction;
            }
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            // Clearing first keeps a single sort key, so the new column replaces the previous
            // ordering instead of adding to it.
            patternListView.Items.SortDescriptions.Clear();

            SortDescription sd = new SortDescription(sortBy, direction);
            patternListView.Items.SortDescriptions.Add(sd);
            patternListView.Items.Refresh();
        }

        /// <summary>
        /// Runs after each add or remove once attached: every root's subtree is re-evaluated from
        /// disk against the current rules, and then the checkbox filter is reapplied because
        /// PopulateChildren resets visibility. IsChecked is a nullable bool, so null counts as
        /// unchecked.
        /// </summary>
        private void PatternList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            patternListView.Items.Refresh();

            foreach (String parentdir in roots.Keys)
            {
                TreeViewItem root = roots[parentdir] as TreeViewItem;
                PopulateChildren(parentdir, root.Items, false);
                if (showCheck.IsChecked == true)
                {
                    ShowAll(root.Items);
                }
                else
                {
                    ShowIgnored(root.Items);
                }
            } 
        }

        /// <summary>
        /// A change in the pattern selection enables Remove, and nothing here disables it again.
        /// </summary>
        private void pattern_Changed(object sender, RoutedEventArgs e)
        {
            removeButton.IsEnabled = true;
        }

        private void remove_Clicked(object sender, RoutedEventArgs e)
        {
            ArrayList al = new ArrayList();
            al.AddRange(patternListView.SelectedItems);   // Copy because item array may change
            foreach (Pattern pattern in al)
            {
                PatternList.Remove(pattern);
            }
        }
        
		private void backButton_Click(object sender, RoutedEventArgs e)
		{
			this.NavigationService.GoBack();
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			WizardReturnEventArgs returnEventArgs = new WizardReturnEventArgs(WizardResult.Canceled, null);
			OverrideOnReturn(new ReturnEventArgs<WizardReturnEventArgs>(returnEventArgs));
		}

		private void finishButton_Click(object sender, RoutedEventArgs e)
		{
			// Ignore files are written from the current list before the Finished result is
			// returned to the caller.
			IgnoreUnignoreUtility.CreateIgnoreFiles(PatternList, shareRoots);

			WizardReturnEventArgs returnEventArgs = new WizardReturnEventArgs(WizardResult.Finished, (WizardOutput)this.DataContext);
			OverrideOnReturn(new ReturnEventArgs<WizardReturnEventArgs>(returnEventArgs));
		}


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Roots are added to the tree before the scan starts; Hashtable.Add throws if two
            // roots are equal under ResilientPathComparer.
            foreach (String shareRoot in shareRoots)
            {
                TreeViewItem root = AddRootItem(shareRoot);
                roots.Add(shareRoot, root);
            }

            PatternList.Clear();

			OperationRunner<object, IList<Pattern>> opRunner = null;
			// Progress goes to the provider's status viewer when the UI supports several threads,
			// and otherwise to this page's statusBar.
			if (ClientUIEnvironment.CurrentClientUIProvider.SupportsMultiThreadedUI())
			{
				IProgressViewer viewer = ClientUIEnvironment.CurrentClientUIProvider.GetStatusViewer(this.Dispatcher, SCMUILibraryResources.SEARCHING_IGNORE_RULES);
				opRunner = new OperationRunner<object, IList<Pattern>>(viewer);
			}
			else
			{
				opRunner = new OperationRunner<object, IList<Pattern>>(statusBar);
			}
			opRunner.Run(ComputeInitialPatternList, null, delegate(object nullObject, IList<Pattern> result, Boolean isCancelled, Exception error)
			{
				// Finish is enabled whether the scan succeeded, failed or was cancelled; when
				// result is null the list stays empty.
				finishButton.IsEnabled = true;
				try
				{
					if (error != null)
					{
						RTCTrace.Msg(TraceLevel.Warning, "ReviewIgnorePage::Window_Loaded: error computing initial patterns - " + error);
					}

					if (result != null)
					{
						foreach (Pattern pattern in result)
						{
							PatternList.Add(pattern);
						}
					}

					// The handler is attached only after the initial patterns are added, so those
					// adds do not each trigger a rebuild, and the tree is then populated once
					// below.
					if (PatternListChangeHandler == null)
					{
						PatternListChangeHandler = new NotifyCollectionChangedEventHandler(PatternList_CollectionChanged);
					}
					PatternList.CollectionChanged += PatternListChangeHandler;

					foreach (String parentdir in roots.Keys)
					{
						TreeViewItem root = roots[parentdir] as TreeViewItem;
						PopulateChildren(parentdir, root.Items, false);
					}
				}
				catch (Exception ex)
				{
					RTCTrace.Msg(TraceLevel.Warning, "ReviewIgnorePage::Window_Loaded: error computing ignore pattern list " + ex);
				}
			});
		}

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if (PatternListChangeHandler != null)
            {
                PatternList.CollectionChanged -= PatternListChangeHandler;
            }
        }

        /// <summary>
        /// Checking the box shows every node; unchecking it hides nodes that are neither ignored
        /// nor above an ignored node.
        /// </summary>
        private void show_Checked(object sender, RoutedEventArgs e)
        {
            foreach (String parentdir in roots.Keys)
            {
                TreeViewItem root = roots[parentdir] as TreeViewItem;
                ShowAll(root.Items);
            }
        }

        private void show_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (String parentdir in roots.Keys)
            {
                TreeViewItem root = roots[parentdir] as TreeViewItem;
                ShowIgnored(root.Items);
            }
        }

        /// <summary>
        /// Ignore stays enabled unless a selected node is a share root itself, that is, a direct
        /// child of the tree.
        /// </summary>
        private void shareTree_SelectedItemChanged(Object sender, RoutedPropertyChangedEventArgs<Object> e)
        {
            ignoreButton.IsEnabled = true;
            foreach (TreeViewItem item in shareTree.GetSelectedTreeViewItems())
            {
                if (item.Parent == shareTree)
                {
                    ignoreButton.IsEnabled = false;
                    break;
                }
            }
        }

        private void Ignore_Clicked(object sender, RoutedEventArgs e)
        {
            // Each selected node's Tag path goes to the dialog; parent becomes the root path above
            // the last selected node that lies under a roots entry.
            List<TreeViewItem> selection = shareTree.GetSelectedTreeViewItems();
            String[] paths = new String[selection.Count];
            String parent = null;
            for (int i = 0; i < selection.Count; i++)
            {
                TreeViewItem item = selection[i];
                paths[i] = item.Tag as String;
                foreach (TreeViewItem root in roots.Values)
                {
                    item = selection[i];
                    // Climbs until the node is this root or the cast yields null, which happens
                    // past a top-level node whose Parent is the TreeView.
                    while (item != null && item != root)
                    {
                        item = item.Parent as TreeViewItem;
                    }
                    if (item == root)
                    {
                        parent = item.Tag as String;
                    }
                }
            }
			IgnoreListWindow window = new IgnoreListWindow(null, parent, paths);
			window.ParentToWin32Window();
			window.ShowModalDialog();
			if (window.DialogResult == true)
			{
				// Each Add raises CollectionChanged, so the tree is rebuilt once per new pattern.
				foreach (Pattern pattern in window.NewPatterns)
				{
					PatternList.Add(pattern);
				}
			}
        }

        /// <summary>
        /// Recurses first so each child's visibility is settled before its parent is judged. Red
        /// (ignored) nodes stay as they are, and any other node is collapsed unless a direct child
        /// is visible, so a chain of plain folders stays shown down to an ignored file.
        /// </summary>
        private void ShowIgnored(ItemCollection items)
        {
            foreach (TreeViewItem item in items)
            {
                ShowIgnored(item.Items);
                if (item.Foreground != Brushes.Red)
                {
                    item.Visibility = Visibility.Collapsed;
                    foreach (TreeViewItem child in item.Items)
                    {
                        if (child.Visibility == Visibility.Visible)
                        {
                            item.Visibility = Visibility.Visible;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes every descendant visible; the root node passed in by the callers is not itself
        /// touched.
        /// </summary>
        private void ShowAll(ItemCollection items)
        {
            foreach (TreeViewItem item in items)
            {
                if (item.Visibility == Visibility.Collapsed)
                {
                    item.Visibility = Visibility.Visible;
                }
                ShowAll(item.Items);
            }
        }

        /// <summary>
        /// Rebuilds one directory level and recurses into its subfolders. A project-global rule
        /// applies everywhere, a directory-recursive rule applies when parentdir is at or under the
        /// pattern's Directory, and a directory-local rule applies only when parentdir equals it.
        /// For example, a recursive "*.class" whose Directory is the root applies in every folder
        /// beneath it, while a local one applies only in the root.
        /// </summary>
        private void PopulateChildren(String parentdir, ItemCollection items, bool derived)
        {
            ArrayList ignoredDirectories = new ArrayList();
            ArrayList ignoredFiles = new ArrayList();
            ArrayList matches = new ArrayList();
            foreach (Pattern pattern in PatternList)
            {
                if (pattern.Scope == "project-global")
                {
                    matches.Add(pattern.Name);
                }
                else if (pattern.Scope == "directory-recursive")
                {
                    if (ResilientPath.IsSameOrChildOf(parentdir, pattern.Directory))
                    {
                        matches.Add(pattern.Name);
                    }
                }
                else if (pattern.Scope == "directory-local")
                {
                    if (ResilientPath.Equals(parentdir, pattern.Directory))
                    {
                        matches.Add(pattern.Name);
                    }
                }
            }
            foreach (String match in matches)
            {
                try
                {
                    // Each rule name is used as a file-system search pattern, and the hits are
                    // checked again with WildcardSearchUtil.IsMatch; a name that makes the search
                    // throw is logged and skipped instead of stopping the rebuild.
                    foreach (String directory in Directory.GetDirectories(parentdir, match))
                    {
                        if (WildcardSearchUtil.IsMatch(directory,match))
                            ignoredDirectories.Add(directory);
                    }
                    foreach (String file in Directory.GetFiles(parentdir, match))
                    {
                        if (WildcardSearchUtil.IsMatch(file, match))
                            ignoredFiles.Add(file);
                    }
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(TraceLevel.Warning, e.ToString());
                }
            }

            foreach (String directory in Directory.GetDirectories(parentdir))
            {
                // Once a folder is ignored, derived carries down so that everything beneath it is
                // marked ignored too.
                bool derive = derived || ignoredDirectories.Contains(directory);
                TreeViewItem item = AddItem(items, directory, derive);
                PopulateChildren(directory, item.Items, derive);
                // A folder that is not ignored itself is still shown when any child is visible, so
                // ignored content stays reachable in the tree.
                foreach (TreeViewItem child in item.Items)
                {
                    if (child.Visibility == Visibility.Visible)
                    {
                        item.Visibility = Visibility.Visible;
                        break;
                    }
                }
            }
            foreach (String file in Directory.GetFiles(parentdir))
            {
                bool ignore = derived || ignoredFiles.Contains(file);
                AddItem(items, file, ignore);
            }
        }

        private TreeViewItem AddRootItem(String shareRoot)
        {
            TreeViewItem sr = AddItem(shareTree.Items, shareRoot, false);
            // AddItem collapses nodes that are not ignored, so the root is made visible again
            // here.
            sr.Visibility = Visibility.Visible;
            return sr;

        }

        /// <summary>
        /// Reuses the existing node whose Tag equals the path (exact, case-sensitive string
        /// compare), so rebuilds update nodes in place, and appends a new node otherwise. Ignored
        /// nodes get the red foreground that ShowIgnored tests and are made visible; others return
        /// to the tree's foreground and start collapsed until a visible child shows them.
        /// </summary>
        private TreeViewItem AddItem(ItemCollection items, String path, bool ignore)
        {
            String name = ResilientPath.GetFileName(path);
            TreeViewItem item = null;
            foreach (TreeViewItem candidate in items)
            {
                if (candidate.Tag.ToString() == path)
                {
                    item = candidate;
                    break;
                }
            }
            if (item == null)
            {
                item = new TreeViewItem();
                item.Header = name;
                item.Tag = path;
                items.Add(item);
            }

            if (ignore)
            {
                item.Foreground = Brushes.Red;
                item.Visibility = Visibility.Visible;
            }
            else
            {
                item.Foreground = shareTree.Foreground;
                item.Visibility = Visibility.Collapsed;
            }
            return item;
        }
        #endregion
    }
}
