/*
 * Sets the page order of the connect-to-project-area wizard and applies the chosen connections
 * when it finishes. Without a repository the wizard starts at ConnectProjAreaPageFn1; with one,
 * the repository is stored as preselected and the wizard starts at ConnectProjAreaPageFn2. Pages
 * steer the order through flags on the shared data. The final operation connects and then
 * disconnects the project areas collected in that data.
 */
namespace com.ibm.team.process.ui.wizards.connecttoprojectarea
{
	using System.Windows;
	using System.Windows.Controls;
	
	using com.ibm.team.foundation.core.operationrunner;
	using com.ibm.team.foundation.ui.wizards;
	using com.ibm.team.process.client;
	using com.ibm.team.repository.common;
	using ProcessUIResources = com.ibm.team.process.ui.resources.ProcessUIResources;
	
	internal class ConnectToProjectAreaWizardController : WizardControllerWithOperationRunner
	{
		private ConnectToProjectAreaWizardData data ;

		public ConnectToProjectAreaWizardController(DependencyObject parent) : base(parent, ProcessUIResources.CONNECT_TO_PROJECT_AREA_TITLE)
		{
			data = new ConnectToProjectAreaWizardData();
			WizardData = data;
		}

		/// <summary>
		/// Chaining to this(parent) creates data before SelectedRepository is assigned.
		/// </summary>
		public ConnectToProjectAreaWizardController(DependencyObject parent, ITeamRepository repository) : this(parent)
		{
			string displayName = repository.ConnectionInfo.DisplayName;
			data.SelectedRepository = new ListBox_RepositorySourceItem(displayName, repository);			
			data.IsPreSelectedRepository = true;
		}


		public override Page CreateFirstPage()
		{
			if (data.IsPreSelectedRepository) 
			{
				return new ConnectProjAreaPageFn2(this);
			}			
			return new ConnectProjAreaPageFn1(this);
		}

		/// <summary>
		/// Fn1 goes to Fn0 when a new repository is being created, otherwise to Fn2; Fn0 goes to
		/// Fn2. A null result means no next page, as for any other page or a preselected
		/// repository.
		/// </summary>
		public override Page CreateNextPage(Page currentPage)
		{
			if (currentPage is ConnectProjAreaPageFn1) 
			{
				if (data.IsCreateNewRepository) 
				{
					return new ConnectProjAreaPageFn0(this);
				} 
				else if (!data.IsPreSelectedRepository) 
				{
					return new ConnectProjAreaPageFn2(this);
				}
			}			
			else if (currentPage is ConnectProjAreaPageFn0) 
			{
				if (!data.IsPreSelectedRepository) 
				{
					return new ConnectProjAreaPageFn2(this);
				}
			}
			return null;
		}


	    protected override object RunOperation(object arg, IProgressMonitor monitor)
		{
			UpdateProjectAreaConnections(monitor);
			return null;
		}

		private void UpdateProjectAreaConnections(IProgressMonitor monitor)
		{
			// The work is 100 units: 50 before the client calls and 50 in finally. If
			// ConnectProjectAreas throws, disconnects are skipped, but the monitor still reaches
			// 100 and Done before the exception propagates.
			monitor = ProgressMonitorUtil.BeginWork(monitor, ProcessUIResources.CONNECT_TO_PROJECT_AREA_MESSAGE, 100);
			try
			{
				monitor.Worked(50);
				IProcessClient client = com.ibm.team.process.ProcessFactory.GetProcessClient();
				client.ConnectProjectAreas(data.ProjectAreasToConnect);
				client.DisconnectProjectAreas(data.ProjectAreasToDisconnect);
			}
			finally
			{
				monitor.Worked(50);
				monitor.Done();
			}
		}
	}
}
