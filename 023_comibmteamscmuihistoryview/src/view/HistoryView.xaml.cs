/*
 * Shows a history list for a chosen input inside one grid. A toolbar page sits in row 0, and row 1
 * holds one of three content pages (initial, in-progress, list), chosen by a string id.
 * ShowHistory passes the input to the list page and records it as the current input. It then
 * builds a ChangeSetHistoryProvider only for file inputs that are not external folders, and
 * notifies the toolbar. Item and selection queries are forwarded to the list page only while it is
 * the active page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.scm.ui.historyview.handlers;
using com.ibm.team.scm.ui.historyview.setup;
using com.ibm.team.scm.ui.historyview.view.inputs;
using System.Windows.Input;
using System.Windows.Documents;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.historyview.view
{
	/// <summary>
	/// HistoryView control to show the history of change sets
	/// </summary>
	public partial class HistoryView : UserControl
	{

		/// <summary>
		/// The pages are created once in the constructor and reused; switching pages only changes
		/// which one is a child of the grid.
		/// </summary>
		HistoryViewToolBarPage toolBarPage;
		HistoryViewInitialPage initialPage;
		HistoryViewInProgressPage inProgressPage;
		HistoryViewListViewPage listViewPage;

		private UserControl activeViewPage;
		/// <summary>
		/// Holds the id exactly as passed, so an unknown id is reported here even though the
		/// initial page is shown.
		/// </summary>
		private String activeViewPageId;
		private IHistoryInput currentInput;
		/// <summary>
		/// Null until ShowHistory runs, and null again whenever the current input cannot show
		/// change-set history.
		/// </summary>
		public ChangeSetHistoryProvider ChangeSetHistoryProvider
		{
			get;
			private set;
		}

		public HistoryView()
		{
			// Must run first so historyViewGrid exists before pages and bindings are added to it.
			InitializeComponent();
			this.toolBarPage = new HistoryViewToolBarPage(this);
			this.initialPage = new HistoryViewInitialPage(this);
			this.listViewPage = new HistoryViewListViewPage(this);
			this.inProgressPage = new HistoryViewInProgressPage(this);
			AddBindings();

			this.historyViewGrid.Children.Add(toolBarPage);
			Grid.SetRow(toolBarPage, 0);

			// Runs before the ActivePageChanged handler below is attached, so this first switch
			// raises no event.
			SetActiveViewPage("com.ibm.team.scm.ui.historyview.initial");

			// Every page switch makes WPF re-query CanExecute, so command states follow the active
			// page.
			this.ActivePageChanged +=
				delegate(Object param0, EventArgs param1)
				{
					CommandManager.InvalidateRequerySuggested();
				};

			new ChangeSetRefreshHandler(this);
		}

		public IProgressViewer GetProgressViewer()
		{
			// Each call wraps the same in-progress page in a new adapter.
			return new HistoryViewInProgressPage.ProgressViewerAdapter(inProgressPage);
		}

		private void AddBindings()
		{
			// The bindings sit on the grid, so routed commands raised inside the toolbar or any
			// hosted page bubble up to these handlers.
			this.historyViewGrid.CommandBindings.Add(new RefreshViewHandler(this).Binding);
			this.historyViewGrid.CommandBindings.Add(new InCurrentFlowTargetHandler(this).Binding);
			this.historyViewGrid.CommandBindings.Add(new InputInComponentHandler(this).Binding);
			this.historyViewGrid.CommandBindings.Add(new AllInRepositoryHandler(this).Binding);
			this.historyViewGrid.CommandBindings.Add(new ShowBaselinesHandler(this).Binding);
		}

		public HistoryViewToolBarPage GetToolBarPage()
		{
			return this.toolBarPage;
		}

		public UserControl GetActiveViewPage()
		{
			return activeViewPage;
		}

		public String GetActiveViewPageId()
		{
			return activeViewPageId;
		}

		public bool IsResultListActive()
		{
			return this.activeViewPage == listViewPage;
		}

		public void SetActiveViewPage(string pageId)
		{
			// Null only on the first call from the constructor; otherwise the old page is removed,
			// even if the same id is requested again.
			if (activeViewPage != null)
			{
				this.historyViewGrid.Children.Remove(activeViewPage);
			}

			switch (pageId)
			{
				case "com.ibm.team.scm.ui.historyview.list":
					activeViewPage = listViewPage;
					break;
				case "com.ibm.team.scm.ui.historyview.inprogress":
					activeViewPage = inProgressPage;
					break;
				// Any id other than the list and in-progress ids, including the initial id, shows
				// the initial page.
				default:
					activeViewPage = initialPage;
					break;
			}
			activeViewPageId = pageId;

			this.historyViewGrid.Children.Add(activeViewPage);
			Grid.SetRow(this.activeViewPage, 1);
			if (ActivePageChanged != null)
			{
				ActivePageChanged(this, new EventArgs());
			}
		}

		public IHistoryInput GetCurrentInput()
		{
			return currentInput;
		}

		public void ShowHistory(IHistoryInput newInput)
		{
			ShowHistory(newInput, false);
		}

		public void ShowHistory(IHistoryInput newInput, bool showEmbeddedProgress)
		{
			// A null input goes back to the initial page; for a non-null input this method
			// switches no page itself and leaves that to LoadResults.
			if (newInput == null)
			{
				SetActiveViewPage("com.ibm.team.scm.ui.historyview.initial");
			}
			else
			{
				listViewPage.LoadResults(newInput, showEmbeddedProgress);
			}
			// Must be assigned before CanShowChangeSetHistory, which reads currentInput.
			this.currentInput = newInput;
			if (CanShowChangeSetHistory())
			{
				this.ChangeSetHistoryProvider = new ChangeSetHistoryProvider(this.currentInput);
			}
			else
			{
				this.ChangeSetHistoryProvider = null;
				ShowChangeSetHistory(false);
			}
			// The toolbar is notified last, so it sees both the new input and the new provider.
			this.toolBarPage.ToolbarProperties.NotifyInputChanged();
		}

		private void link_Click(object sender, RoutedEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Informs that the label content has changed.
		/// </summary>
		public event EventHandler<LabelContentArgs> LabelContentSet;
		/// <summary>
		/// Asks the host to open a file in its editor.
		/// </summary>
		public event EventHandler<DocumentArgs> DocumentOpened;
		public event EventHandler ActivePageChanged;

		public void SetLabelContent(string message)
		{
			// An empty message gives the simple title; a null message throws
			// NullReferenceException here.
			if (message.Length == 0)
			{
				if (LabelContentSet != null)
				{
					LabelContentSet(this, new LabelContentArgs(ScmUIHistoryViewResources.HistoryView_viewtitle_simple));
				}
			}
			else
			{
				if (LabelContentSet != null)
				{
					LabelContentSet(this, new LabelContentArgs(String.Format(ScmUIHistoryViewResources.HistoryView_viewtitle_composed, message)));
				}
			}
		}

		public void SetLabelContent(int count, string queryName)
		{
			string description = GetFoundDescription(count, queryName);
			SetLabelContent(description);
		}

		/// <summary>
		/// For example, count 1 uses the single-entry text, while count 0 or 5 formats the
		/// n-entries text with that count; the result is then combined with queryName.
		/// </summary>
		private static string GetFoundDescription(int count, string queryName)
		{
			string entryText;
			switch (count)
			{
				case 1:
					entryText = ScmUIHistoryViewResources.HistoryView_description_one_entry;
					break;
				default:
					entryText = String.Format(ScmUIHistoryViewResources.HistoryView_description_n_entries, count);
					break;
			}
			return string.Format(ScmUIHistoryViewResources.HistoryView_description, queryName, entryText);
		}

		public List<HistoryViewItem> GetAllItems()
		{
			// Returns null, not an empty list, when the list page is not active; the other
			// forwarding methods below follow the same rule.
			if (!IsResultListActive())
			{
				return null;
			}
			return listViewPage.GetAllItems();
		}

		public Wrapper GetSingleSelectedItem()
		{
			if (!IsResultListActive())
			{
				return null;
			}
			return listViewPage.GetSingleSelectedItem();
		}

		public List<Wrapper> GetSelectedItems()
		{
			if (!IsResultListActive())
			{
				return null;
			}
			return listViewPage.GetSelectedItems();
		}

		public void DiscardItems(List<HistoryViewItem> items)
		{
			if (!IsResultListActive())
			{
				return;
			}
			listViewPage.DiscardItems(items);
		}

		public void SelectSingleRow(HistoryViewItem item)
		{
			if (!IsResultListActive())
			{
				return;
			}
			listViewPage.SelectSingleRow(item);
		}

		public bool CanShowChangeSetHistory()
		{
			// The is check accepts subclasses, so an external-file input passes here. A null input
			// returns false.
			if (!(currentInput is ChangeSetsFromFile))
			{
				return false;
			}
			// The first read of IsFolder checks the file system, and the result is cached.
			if (currentInput is ChangeSetsFromExternalFile && ((ChangeSetsFromExternalFile)currentInput).IsFolder)
			{
				return false;
			}
			return true;
		}

		public bool IsChangeSetHistoryShown
		{
			get { return listViewPage != null && listViewPage.IsChangeSetHistoryShown; }
		}

		public void ShowChangeSetHistory(bool show)
		{
			// Unlike the selection methods, this acts on the list page even when it is not active.
			listViewPage.ShowChangeSetHistory(show);
		}

		public void RefreshChangeSetHistory()
		{
			listViewPage.RefreshChangeSetHistoryView();
		}

		/// <summary>
		/// Linear search that returns the first entry whose ChangeSetWrapper id matches, or -1 when
		/// the input, the id or the entries are missing. For example, with entries [X, Y, Z] and id
		/// "Z", the result is 2.
		/// </summary>
		public int GetHistoryIndex(string changeSetId)
		{
			int index = -1;
			if (currentInput != null && !String.IsNullOrEmpty(changeSetId))
			{
				var entries = currentInput.HistoryEntries;
				if (entries != null)
				{
					for (int i = 0; i < entries.Count; i++)
					{
						if (entries[i].Wrapper is ChangeSetWrapper && changeSetId.Equals(((ChangeSetWrapper)entries[i].Wrapper).ChangeSetId))
						{
							index = i;
							break;
						}
					}
				}
			}
			return index;
		}
	}

	/// <summary>
	/// Carries the title text raised by LabelContentSet.
	/// </summary>
	public class LabelContentArgs : EventArgs
	{
		private string message;

		public LabelContentArgs(string message)
		{
			this.message = message;
		}

		public string Message
		{
			get { return message; }
		}
	}

	/// <summary>
	/// Carries the file name raised by DocumentOpened.
	/// </summary>
	public class DocumentArgs : EventArgs
	{
		private string fileName;

		public DocumentArgs(string fileName)
		{
			this.fileName = fileName;
		}

		public string FileName
		{
			get { return fileName; }
		}

	}
}
