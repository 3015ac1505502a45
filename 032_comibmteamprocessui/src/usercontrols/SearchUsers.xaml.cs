/*
 * Lets a user find repository contributors by name and pick one, or several in multi-selection
 * mode. The match list starts out filled from the contributor cache for the repository URI. A
 * search first cancels any running search, then fetches matches in the background through an
 * OperationRunner. Its completion callback replaces the match list, retries after a login prompt
 * on an authentication error, and restores the button and progress bar. In multi-selection mode,
 * select and deselect move contributors between the match list and a separate selected list. The
 * public getters add each contributor they return to the shared cache, so it shows up in the
 * initial list later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.ui.utils;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;

namespace com.ibm.team.process.ui.usercontrols
{
	// Interaction logic for SearchUsers.xaml
	public partial class SearchUsers : UserControl
	{
		#region Local methods

		/// <summary>
		/// The selected-users panel and its backing collection exist only when multiSelection is
		/// true; in single mode selectedContributorList stays null, which HasElementsSelected and
		/// GetSelectedContributors both check. Select and deselect start disabled until the
		/// selection handlers see highlighted items.
		/// </summary>
		public SearchUsers ( DependencyObject parent, ITeamRepository repository, bool multiSelection, string errorDialogTitle )
		{
			InitializeComponent ();

			if ( multiSelection )
			{
				selectedUsersGrid.Visibility = Visibility.Visible;
				selectedContributorList = new ObservableCollection<ContributorWorkingCopy> ();
				selectedUsersListBox.DataContext = selectedContributorList;
				selectButton.IsEnabled = deselectButton.IsEnabled = false;
			}

			this.parent = parent;
			this.repository = repository;
			this.errorDialogTitle = errorDialogTitle;
			this.multiSelection = multiSelection;

			matchingUsersListBox.SelectionMode = multiSelection ? SelectionMode.Multiple : SelectionMode.Single;

			searchUsersLabel.Content = ProcessUIResources.SearchUsers_SEARCH_TEXT_LABEL;
			matchingUsersLabel.Content = ProcessUIResources.SearchUsers_MATCHING_USERS_LABEL;
			searchUsersButton.Content = ProcessUIResources.SearchUsersBntText;

			// The search button waits for text in the box; Hidden keeps the progress bar's layout
			// space, so showing it later does not move other controls.
			searchUsersButton.IsEnabled = false;
			this.progressBar.Visibility = Visibility.Hidden;

			// Populate the cached contributors in the match list
			InitializeContributors();
		}

		protected void InitializeContributors()
		{
			matchingUsersListBox.DataContext = GetCachedContributors(this.repository);
		}

		/**
		 * Return an ObservableCollection of contributors cached in the contributor cache.
		 */
		private ObservableCollection<ContributorWorkingCopy> GetCachedContributors(ITeamRepository teamRepository)
		{
			ObservableCollection<ContributorWorkingCopy> contributors = new ObservableCollection<ContributorWorkingCopy>();
			com.ibm.team.process.common.wrapper.ContributorWrapper[] cachedContributors = ContributorCache.DefaultInstance.GetContributors(this.repository.ConnectionInfo.RepositoryURI);

			if (cachedContributors != null)
			{
				ContributorWorkingCopy unsavedContributor = null;
				foreach (com.ibm.team.process.common.wrapper.ContributorWrapper cachedContributor in cachedContributors)
				{
					unsavedContributor = new ContributorWorkingCopy(cachedContributor.ItemId, this.repository);
					unsavedContributor.UserId = cachedContributor.UserId;
					unsavedContributor.Name = cachedContributor.UserName;
					unsavedContributor.EmailAddress = cachedContributor.EmailAdress;
                    contributors.Add(unsavedContributor);
				}
			}
			return contributors;
		}

		private void OnSearchUsersText_KeyUp ( object sender, System.Windows.Input.KeyEventArgs e )
		{
			// Down arrow in the search box moves focus into the match list so results can be
			// browsed by keyboard.
			if ( e.Key.Equals ( Key.Down ) )
			{
				matchingUsersListBox.Focus ();
			}
		}

		private void OnSearchUsersText_TextChanged ( object sender, TextChangedEventArgs e )
		{
			// Whitespace-only text still counts as non-empty and enables the button.
			searchUsersButton.IsEnabled = !string.IsNullOrEmpty ( searchUsersText.Text );
		}

		private void OnShowArchivedUsers_Click ( object sender, RoutedEventArgs e )
		{
			// Toggling the archived filter reruns the search at once; with an empty search box
			// SearchForUsers does nothing.
			SearchForUsers ();
		}

		private void OnMatchingUsersListBox_SelectionChanged ( object sender, SelectionChangedEventArgs e )
		{
			selectButton.IsEnabled = ( matchingUsersListBox.SelectedItems.Count > 0 );

			// Details appear only for exactly one highlighted user; zero or several selections
			// clear the text.
			if ( matchingUsersListBox.SelectedItems.Count == 1 )
			{
				ContributorWorkingCopy contributor = (ContributorWorkingCopy)matchingUsersListBox.SelectedItem;
				selectedUserDetails.Text = string.Format ( ProcessUIResources.SeacrhUsers_USER_DETAILS_FORMAT, contributor.EmailAddress, contributor.UserId );
			}
			else
			{
				selectedUserDetails.Text = string.Empty;
			}

		}

		private void OnSelectedUsersListBox_SelectionChanged ( object sender, SelectionChangedEventArgs e )
		{
			deselectButton.IsEnabled = ( selectedUsersListBox.SelectedItems.Count > 0 );
		}

		public void SearchForUsers ()
		{
			if ( !string.IsNullOrEmpty ( searchUsersText.Text ) )
			{
				ScheduleSearch ();
			}
		}

		private void ScheduleSearch ()
		{
			// The button stays disabled until ShowUsers re-enables it in its finally block, and
			// any running search is cancelled before the runner field is replaced.
			searchUsersButton.IsEnabled = false;

			CancelSearch ();
			bool includeArchived = true;
			// A checked box passes false as HideArchivedUsers and an unchecked box passes true, so
			// archived users are listed only while the box is checked.
			if ( this.showArchivedUsers.IsChecked.Equals ( true ) )
			{
				includeArchived = false;
			}
			UserSearchParameters searchParms = new UserSearchParameters ( searchUsersText.Text, includeArchived );

			// A fresh runner per search, kept in the field so the next CancelSearch can reach it.
			runner = new OperationRunner<UserSearchParameters, List<ContributorWorkingCopy>> ( progressBar );

			progressBar.Visibility = Visibility.Visible;

			// RetrieveUsers does the work with searchParms, and ShowUsers later receives the same
			// parameters with the result, the cancel flag and any error.
			runner.Run (
				new OperationRunner<UserSearchParameters, List<ContributorWorkingCopy>>.RunWithProgress ( RetrieveUsers ),
				searchParms,
				new OperationRunner<UserSearchParameters, List<ContributorWorkingCopy>>.RunCompleted ( ShowUsers ) );
		}

		/// <summary>
		/// Cancel failures are logged as two warnings and swallowed, so scheduling a new search
		/// continues past them.
		/// </summary>
		private void CancelSearch ()
		{
			if ( runner != null )
			{
				try
				{
					if ( runner.CanCancel )
					{
						runner.Cancel ();
					}
				}
				catch ( Exception e )
				{
					RTCTrace.Msg ( TraceLevel.Warning, "Cancelling user search operation" );
					RTCTrace.Msg ( TraceLevel.Warning, e.Message );
				}
			}
		}

		/// <summary>
		/// Of 10 work units, 5 are reported before the query, 4 go to the server call's sub-monitor
		/// and the remainder is closed by Done, which runs in finally even if the call throws.
		/// Matching is on the NAME field.
		/// </summary>
		private List<ContributorWorkingCopy> RetrieveUsers ( UserSearchParameters searchParms, IProgressMonitor monitor )
		{
			monitor = ProgressMonitorUtil.BeginWork ( monitor, ProcessUIResources.SearchUsers_RETRIEVING_USERS, 10 );
			try
			{
				monitor.Worked ( 5 );

				List<ContributorWorkingCopy> contributors = ProcessClient.DefaultInstance.GetContributors ( searchParms.Text, ContributorSearchField.NAME, false, false, searchParms.HideArchivedUsers, null, repository, new SubProgressMonitor ( monitor, 4 ) );

				return contributors;
			}
			finally
			{
				ProgressMonitorUtil.Done ( monitor );
			}
		}

		/// <summary>
		/// Runner completion callback. A cancelled run or a non-authentication error empties the
		/// match list; success fills it and puts the count into the label. The finally block
		/// re-enables the search button and hides the progress bar on every path, including each
		/// early return.
		/// </summary>
		private void ShowUsers ( UserSearchParameters searchParms, List<ContributorWorkingCopy> result, bool isCanceled, Exception error )
		{
			try
			{
				ObservableCollection<ContributorWorkingCopy> users = new ObservableCollection<ContributorWorkingCopy> ();

				if ( isCanceled )
				{
					matchingUsersListBox.DataContext = users;
					return;
				}

				if ( error != null )
				{

					// The as cast yields null for any error that is not an
					// AuthenticationRequiredException, sending it to the generic handler below.
					RepositoryConnectionException rce = error as AuthenticationRequiredException;
					if ( rce != null )
					{
						// This local repository comes from the exception and shadows the field; it
						// is marked as logging in with an auth-required error state before the
						// login prompt.
						ITeamRepository repository = ( (AuthenticationRequiredException)rce ).Repository;
						repository.State = TeamRepositoryState.STATE_LOGGING_IN;
						repository.ErrorState = TeamRepositoryErrorState.ERROR_STATE_AUTH_REQUIRED;
						RepositoryConnectionUtils.Login ( parent, repository );

						// After a successful login the same search text is scheduled again;
						// otherwise an error dialog appears and the match list keeps its earlier
						// contents.
						if ( repository != null && repository.State == TeamRepositoryState.STATE_LOGGED_IN )
						{
							ScheduleSearch ();
						}
						else
						{
							MessageDialog.Error ( parent, ProcessUIResources.SearchUsers_ERROR_SEARCHING_USERS, ProcessUIResources.SearchUsers_REPOSITORY_NULL );
						}
						return;
					}
					else
					{
						matchingUsersListBox.DataContext = users;
						ExceptionHandler.HandleException ( parent, errorDialogTitle, ProcessUIResources.SearchUsers_ERROR_SEARCHING_USERS, error );
						return;
					}
				}

				if ( result != null )
				{
					foreach ( ContributorWorkingCopy user in result )
					{
						users.Add ( user );
					}
				}

				matchingUsersListBox.DataContext = users;
				matchingUsersLabel.Content = string.Format ( ProcessUIResources.SearchUsers_MATCHING_USERS_FOUND_LABEL, users.Count );
			}
			finally
			{
				searchUsersButton.IsEnabled = true;
				this.progressBar.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// In multi mode, users already moved to the selected list count even with nothing
		/// highlighted; otherwise only a highlighted match counts, and an empty match list gives
		/// false.
		/// </summary>
		public bool HasElementsSelected ()
		{
			if ( multiSelection )
			{
				if ( selectedContributorList != null && selectedContributorList.Count > 0 )
					return true;
				else
					return matchingUsersListBox.HasItems && matchingUsersListBox.SelectedItems.Count > 0;
			}
			else
			{
				return matchingUsersListBox.HasItems && matchingUsersListBox.SelectedItems.Count > 0;
			}
		}

		/// <summary>
		/// The moved-over selected list takes priority; highlighted matches are used only when that
		/// list is null or empty. Each returned contributor is also written to the contributor
		/// cache under the repository URI, which GetCachedContributors reads for later instances.
		/// With nothing chosen an empty list is returned.
		/// </summary>
		public List<ContributorWorkingCopy> GetSelectedContributors ()
		{
			List<ContributorWorkingCopy> contributors = new List<ContributorWorkingCopy> ();

			if ( selectedContributorList != null && selectedContributorList.Count > 0 )
			{
				string repoUri = this.repository.ConnectionInfo.RepositoryURI;
				foreach ( ContributorWorkingCopy contributor in selectedContributorList )
				{
					ContributorCache.DefaultInstance.AddContributor ( repoUri, new com.ibm.team.process.common.wrapper.ContributorWrapper ( repoUri, contributor.Name, contributor.UserId, contributor.ItemId, contributor.EmailAddress ) );
					contributors.Add ( contributor );
				}
			}
			else if ( this.matchingUsersListBox.SelectedItems != null && this.matchingUsersListBox.SelectedItems.Count > 0 )
			{
				string repoUri = this.repository.ConnectionInfo.RepositoryURI;
				foreach ( ContributorWorkingCopy contributor in matchingUsersListBox.SelectedItems )
				{
					ContributorCache.DefaultInstance.AddContributor ( repoUri, new com.ibm.team.process.common.wrapper.ContributorWrapper ( repoUri, contributor.Name, contributor.UserId, contributor.ItemId, contributor.EmailAddress ) );
					contributors.Add ( contributor );
				}
			}

			return contributors;
		}

		/// <summary>
		/// Single-selection counterpart: returns the first highlighted match or null, caching it
		/// the same way when present.
		/// </summary>
		public ContributorWorkingCopy GetSelectedContributor ()
		{
			ContributorWorkingCopy selectedContributor = this.matchingUsersListBox.SelectedItem as ContributorWorkingCopy;
			if ( selectedContributor != null )
			{
				string repoUri = this.repository.ConnectionInfo.RepositoryURI;
				ContributorCache.DefaultInstance.AddContributor ( repoUri, new com.ibm.team.process.common.wrapper.ContributorWrapper ( repoUri, selectedContributor.Name, selectedContributor.UserId, selectedContributor.ItemId, selectedContributor.EmailAddress ) );
			}
			return selectedContributor;
		}

		public void SetInitialFocus ()
		{
			this.searchUsersText.Focus ();
		}

		#endregion

		#region UI Event Handlers

		private void searchUsers_Click ( object sender, RoutedEventArgs e )
		{
			SearchForUsers ();
		}

		private void selectButton_Click ( object sender, RoutedEventArgs e )
		{
			// Highlighted items are copied out first because removing them from the bound match
			// collection changes SelectedItems, which would otherwise shift during the loop. Each
			// user enters the selected list at most once and leaves the match list.
			if ( matchingUsersListBox.SelectedItems.Count > 0 )
			{
				List<ContributorWorkingCopy> selectedUsers = new List<ContributorWorkingCopy> ();

				foreach ( object userObj in matchingUsersListBox.SelectedItems )
				{
					selectedUsers.Add ( userObj as ContributorWorkingCopy );
				}

				// Assumes the match list's DataContext is the ObservableCollection set by
				// InitializeContributors or ShowUsers.
				ObservableCollection<ContributorWorkingCopy> users = this.matchingUsersListBox.DataContext as ObservableCollection<ContributorWorkingCopy>;
				foreach ( ContributorWorkingCopy user in selectedUsers )
				{
					if ( !selectedContributorList.Contains ( user ) )
					{
						selectedContributorList.Add ( user );
					}

					users.Remove ( user );
				}
				matchingUsersListBox.SelectedItems.Clear ();
			}
		}

		private void deselectButton_Click ( object sender, RoutedEventArgs e )
		{
			// Reverse of select: copies the highlighted selected users, removes them from the
			// selected list and appends them to the end of the match list, after any current
			// matches.
			if ( this.selectedUsersListBox.SelectedItems.Count > 0 )
			{
				List<ContributorWorkingCopy> selectedUsers = new List<ContributorWorkingCopy> ();

				foreach ( object userObj in this.selectedUsersListBox.SelectedItems )
				{
					selectedUsers.Add ( userObj as ContributorWorkingCopy );
				}

				ObservableCollection<ContributorWorkingCopy> users = this.matchingUsersListBox.DataContext as ObservableCollection<ContributorWorkingCopy>;
				foreach ( ContributorWorkingCopy user in selectedUsers )
				{
					this.selectedContributorList.Remove ( user );
					users.Add ( user );
				}
				this.selectedUsersListBox.SelectedItems.Clear ();
			}
		}
		#endregion

		#region Member variables

		readonly private DependencyObject parent;
		readonly private ITeamRepository repository;
		readonly private string errorDialogTitle;
		/// <summary>
		/// Null in single-selection mode; only the constructor creates it, and only when
		/// multiSelection is true.
		/// </summary>
		readonly private ObservableCollection<ContributorWorkingCopy> selectedContributorList;
		readonly private bool multiSelection;

		/// <summary>
		/// Most recent search runner; null before the first search and replaced by each
		/// ScheduleSearch.
		/// </summary>
		private OperationRunner<UserSearchParameters, List<ContributorWorkingCopy>> runner;

		#endregion

		#region Types

		/// <summary>
		/// Input of one search run: the text to match and whether archived users are hidden; the
		/// shorter constructors default to empty text and false.
		/// </summary>
		private class UserSearchParameters
		{
			public UserSearchParameters () : this ( string.Empty )
			{
			}

			public UserSearchParameters ( string text ) : this ( text, false )
			{
			}

			public UserSearchParameters ( string text, bool hideArchivedUsers )
			{
				this.Text = text;
				this.HideArchivedUsers = hideArchivedUsers;
			}

			public string Text { get; set; }

			public bool HideArchivedUsers { get; set; }
		}

		#endregion
	}
}
