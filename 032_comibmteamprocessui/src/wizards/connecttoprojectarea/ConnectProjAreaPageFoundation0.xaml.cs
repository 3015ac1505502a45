/*
 * Wizard page where the user enters a new repository connection and logs in before moving on. The
 * constructor takes the controller's shared wizard data, connects connection-page events to the
 * error banner and the Next button, prefills any saved connection info and subscribes to
 * repository login events. GoNext saves the entered info, creates the repository, stores it as the
 * selected repository and starts the login. Login results come back through the mediator and are
 * run on the UI thread; success moves to the controller's next page, and failure keeps Next
 * disabled.
 */
namespace com.ibm.team.process.ui.wizards.connecttoprojectarea
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Navigation;
	
	using Microsoft.VisualStudio.PlatformUI;
	
	using com.ibm.team.foundation.ui.wizards;
	using com.ibm.team.foundation.ui.usercontrols;
	using com.ibm.team.process.ui.authentication;
	using com.ibm.team.repository.client;
	using com.ibm.team.repository.client.internalimpl;
	using com.ibm.team.repository.common;
	using System.Windows.Threading;
	using com.ibm.team.RTC.NET.diagnostic;
	using com.ibm.team.process.ui.resources;

	public partial class ConnectProjAreaPageFn0 : RTCPage
	{
		private ConnectToProjectAreaWizardData data;
		/// <summary>
		/// The mediator reports logins for every repository, so the handlers compare against the
		/// selected repository's handle.
		/// </summary>
		private ITeamRepositoryEventMediator mediator = TeamPlatform.GetTeamRepositoryEventMediator();
		/// <summary>
		/// Parameterless delegate type so the anonymous handlers below can be passed to
		/// Dispatcher.Invoke.
		/// </summary>
		public delegate void RepositoryEventHandlingUIThread();
		
		public ConnectProjAreaPageFn0(WizardController wizardController) : base(wizardController)
		{
			// Precondition: the controller's WizardData must be a ConnectToProjectAreaWizardData,
			// since data is used without a null check.
			data = Controller.WizardData as ConnectToProjectAreaWizardData;
			InitializeComponent();
			ButtonPanel.SetNavigationHandler(this);
			
			ConnectionPage.RepositoryConnectionPageErrorEvent +=new EventHandler<RepositoryConnectionPageEventArgs>(RepositoryPageError);
			ConnectionPage.RepositoryConnectionPageSetEvent += new EventHandler<RepositoryConnectionPageEventArgs>(RepositoryPageSet);
			ConnectionPage.RepositoryConnectionPageUnsetEvent += new EventHandler<RepositoryConnectionPageEventArgs>(RepositoryPageUnset);
			
			// Info saved by an earlier GoNext is put back into the connection form.
			if (data.NewRepositoryConnectionInfo != null)
			{
				ConnectionPage.InitializeFromExistingConnectionInfo(data.NewRepositoryConnectionInfo);
			}

			mediator.RepositoryLoggedIn += new EventHandler<RepositoryOperationEventArgs>(Repository_LoggedIn);
			mediator.RepositoryLoginError += new EventHandler<RepositoryOperationEventArgs>(Repository_LoginError);
				
		}


		private void RepositoryPageError(object sender, RepositoryConnectionPageEventArgs e)
		{
			// These four errors block Next; a failed DNS lookup is only a warning and leaves Next
			// enabled. Other IDs leave the banner and the button unchanged.
			if ((e.id == RepositoryConnectionPageErrorID.SERVER_URI_ALREADY_SPECIFIED) 
				|| (e.id == RepositoryConnectionPageErrorID.SERVER_URI_INVALID) 
				|| (e.id == RepositoryConnectionPageErrorID.NOT_AN_ALLOWABLE_SERVER) 
				|| (e.id == RepositoryConnectionPageErrorID.INVALID_API_TRANSPORT_PATTERN)) 
			{
				TopStackPanel.OnError(e.message);
				ButtonPanel.EnableNextButton = false;
			} 
			else if (e.id == RepositoryConnectionPageErrorID.SERVER_URI_DNS_LOOKUP_FAILED) 
			{
				TopStackPanel.OnWarning(e.message);
				ButtonPanel.EnableNextButton = true;
			}
		}

		private void RepositoryPageSet(object sender, RepositoryConnectionPageEventArgs e)
		{
			// A set connection always enables Next; a non-NO_ERROR id is shown as a warning only.
			if (RepositoryConnectionPageErrorID.NO_ERROR == e.id) 
			{
				TopStackPanel.ClearError();
			}
			else 
			{
				TopStackPanel.OnWarning(e.message);
			}
			ButtonPanel.EnableNextButton = true;
		}

		private void RepositoryPageUnset(object sender, RepositoryConnectionPageEventArgs e)
		{
			// An unset connection always disables Next.
			if (RepositoryConnectionPageErrorID.NO_ERROR == e.id) 
			{
				TopStackPanel.ClearError();
			}
			else 
			{
				TopStackPanel.OnError(e.message);
			}
			ButtonPanel.EnableNextButton = false;
		}

		private void Repository_LoginError(object sender, RepositoryOperationEventArgs e)
		{
			RepositoryEventHandlingUIThread thread = delegate
			{
				// IsLoaded skips events while the page is not shown, and the handle comparison
				// skips other repositories.
				if (IsLoaded && e.repository == data.SelectedRepository.Handle)
				{
					ButtonPanel.EnableNextButton = false;
				}
			};
			// Invoke blocks the raising thread until the delegate has run on the UI thread.
			Dispatcher.Invoke(DispatcherPriority.Normal, thread);	
		}

		private void Repository_LoggedIn(object sender, RepositoryOperationEventArgs e)
		{
			RepositoryEventHandlingUIThread thread = delegate
			{
				RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "In Repository_LoggedIn delegate for ConnectProjectAreaPageFn0");
				if (IsLoaded && e.repository == data.SelectedRepository.Handle)
				{
					ButtonPanel.EnableNextButton = true;
					// With the default controller, this page leads to ConnectProjAreaPageFn2, or
					// to null when the repository was preselected.
					this.NavigationService.Navigate(Controller.CreateNextPage(this));
				}
			};
			Dispatcher.Invoke(DispatcherPriority.Normal, thread);	
		}
		
		public override void GoNext()
		{
			// Next stays disabled while the login is pending; a login success or a connection-page
			// Set event turns it back on.
			ButtonPanel.EnableNextButton = false;
			
			data.NewRepositoryConnectionInfo = ConnectionPage.NewConnectionInfo;

			// Each call creates a new repository connection from the entered info.
			ITeamRepository repository = TeamRepositoryClient.DefaultInstance.CreateNewRepositoryConnection(data.NewRepositoryConnectionInfo);
			string displayName = repository.ConnectionInfo.DisplayName;

			data.SelectedRepository = new ListBox_RepositorySourceItem(displayName, repository);
			
			// The result arrives later through the mediator's RepositoryLoggedIn or
			// RepositoryLoginError events.
			RepositoryConnectionUtils.Login(Parent, data.SelectedRepository.Handle);
		}
		
	}
}
