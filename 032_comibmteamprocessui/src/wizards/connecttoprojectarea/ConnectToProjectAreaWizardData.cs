/*
 * Holds the state shared by the connect-to-project-area wizard pages and its controller. The
 * constructor copies the repositories known to the team platform into a bindable list. Pages set
 * the selection, the new-connection info and the routing flags that the controller reads in
 * CreateNextPage. The two project-area lists are what the controller connects and disconnects in
 * RunOperation.
 */
namespace com.ibm.team.process.ui.wizards.connecttoprojectarea
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;

	using com.ibm.team.process.ui.resources;
	using com.ibm.team.repository.client;
	using com.ibm.team.repository.common;
	using com.ibm.team.process.common;	
	using com.ibm.team.foundation.ui;

	internal class ConnectToProjectAreaWizardData
	{
		/// <summary>
		/// Filled only at construction, so repositories added later appear only if the collection
		/// is replaced through RepositoryListSource.
		/// </summary>
		public WorkerThreadObservableCollection<ListBox_RepositorySourceItem> _repositoryListSource = new WorkerThreadObservableCollection<ListBox_RepositorySourceItem>();

		private bool isPreSelectedRepository = false;
		private bool isCreateNewRepository = false;
		private ListBox_RepositorySourceItem selectedRepository;

		private List<ProjectAreaWorkingCopy> projectAreasToConnect = new List<ProjectAreaWorkingCopy>();
		private List<ProjectAreaWorkingCopy> projectAreasToDisconnect = new List<ProjectAreaWorkingCopy>();

		private TeamRepositoryConnectionInfo repoConnInfo;

		public ConnectToProjectAreaWizardData()
		{
			ITeamRepositoryClient client = TeamPlatform.GetTeamRepositoryClient();
			// The platform's repositories are copied into a list before they are iterated.
			List<ITeamRepository> teamRepos = new List<ITeamRepository>(client.GetTeamRepositories());

			_repositoryListSource.Clear();
			foreach (ITeamRepository repo in teamRepos)
			{
				String displayName = repo.ConnectionInfo.DisplayName;
				ListBox_RepositorySourceItem item = new ListBox_RepositorySourceItem(displayName, repo);
				_repositoryListSource.Add(item);
			}
		}

		/// <summary>
		/// Both getters return the live lists, so callers can change them directly.
		/// </summary>
		public List<ProjectAreaWorkingCopy> ProjectAreasToConnect
		{
			get { return projectAreasToConnect; }
		}

		public List<ProjectAreaWorkingCopy> ProjectAreasToDisconnect
		{
			get { return projectAreasToDisconnect; }
		}

		public ListBox_RepositorySourceItem SelectedRepository
		{
			get { return selectedRepository; }
			set { selectedRepository = value; }
		}

		public WorkerThreadObservableCollection<ListBox_RepositorySourceItem> RepositoryListSource
		{
			get { return _repositoryListSource; }
			set { _repositoryListSource = value; }
		}

		/// <summary>
		/// Set by the controller constructor that takes a repository; it makes CreateFirstPage skip
		/// Fn1.
		/// </summary>
		public bool IsPreSelectedRepository
		{
			get { return isPreSelectedRepository; }
			set { isPreSelectedRepository = value; }
		}

		/// <summary>
		/// Read by CreateNextPage to route Fn1 to the new-repository page Fn0.
		/// </summary>
		public bool IsCreateNewRepository
		{
			get { return isCreateNewRepository; }
			set { isCreateNewRepository = value; }
		}

		public TeamRepositoryConnectionInfo NewRepositoryConnectionInfo
		{
			get { return repoConnInfo; }
			set { repoConnInfo = value; }
		}

		/// <summary>
		/// No duplicate check: an area added twice is passed to the process client twice.
		/// </summary>
		public void AddProjectAreaToConnect(ProjectAreaWorkingCopy projectArea)
		{
			projectAreasToConnect.Add(projectArea);
		}

		public void AddProjectAreaToDisconnect(ProjectAreaWorkingCopy projectArea)
		{
			projectAreasToDisconnect.Add(projectArea);
		}
		
		/// <summary>
		/// Empties both lists; RunOperation then connects and disconnects nothing unless areas are
		/// added again.
		/// </summary>
		public void InitializeProjectAreas() 
		{
			projectAreasToConnect.Clear();
			projectAreasToDisconnect.Clear();
		}
	}
}
