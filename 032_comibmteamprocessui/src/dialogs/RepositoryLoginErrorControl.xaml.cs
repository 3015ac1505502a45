/*
 * Shows the client and server versions for a failed login, plus an upgrade message that ends in a
 * clickable download link. The constructor shows each version row only when that version is
 * non-empty, chooses the link address and then builds the link, which reads the repository's short
 * name. Clicking the link hands the address to the shell only when it is an absolute http or https
 * URL.
 */
namespace com.ibm.team.process.ui.dialogs
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Diagnostics;
	using System.Web;

	using com.ibm.team.repository.common;
	using com.ibm.team.repository.client;
	using com.ibm.team.process.ui.authentication;
	using com.ibm.team.process.ui.resources;
	

	public partial class RepositoryLoginErrorControl : UserControl
	{
		private string errorMessage = null;
		private ITeamRepository repository = null;
		/// <summary>
		/// Address shown as the link text and opened on click; it is fixed once in the constructor.
		/// </summary>
		private string url = null;
				
		public RepositoryLoginErrorControl(ITeamRepository repository, string serverVersion, string clientVersion, string message, string urlString)
		{			
			InitializeComponent();
			
			// The version text box and its label become visible only for a non-empty version;
			// otherwise they keep their declared visibility.
			if (!string.IsNullOrEmpty(clientVersion))
			{
				_TextBox_Client_Version.Text = clientVersion;
				_TextBox_Client_Version.Visibility = System.Windows.Visibility.Visible;
				_TextBox_Client_Version_Label.Visibility = System.Windows.Visibility.Visible;
			}

			if (!string.IsNullOrEmpty(serverVersion))
			{
				_TextBox_Server_Version.Text = serverVersion;
				_TextBox_Server_Version.Visibility = System.Windows.Visibility.Visible;
				_TextBox_Server_Version_Label.Visibility = System.Windows.Visibility.Visible;
			}

			

			this.errorMessage = message;
			this.repository = repository;
			// A null or empty address falls back to the resource download URL.
			if (string.IsNullOrEmpty(urlString))
			{
				url = ProcessUIResources.URL_FOR_DOWNLOAD;
			}
			else
			{
				url = urlString;
			}

			// This must run after repository and url are assigned, because it reads both.
			CreateNavigateLink();
		}

		private void CreateNavigateLink()
		{
			string fullmessage = url + ".\n";
			Run linkText = new Run(fullmessage);
			Hyperlink link = new Hyperlink(linkText);
			link.Name = "UrlForDownloadLink";
			link.Click += new RoutedEventHandler(NavigateToDownload);
			// Assigning Text replaces any inlines, so the message is set first and the hyperlink,
			// whose text is the URL followed by ".\n", is appended after it.
			_TextBox_Update_Message.Text = string.Format(ProcessUIResources.CLIENT_SERVER_MISMATCH_UPGRADE_MESSAGE, repository.ConnectionInfo.ShortName);
			_TextBox_Update_Message.Inlines.Add(link);
		}
		
		private void NavigateToDownload(object sender, RoutedEventArgs e)
		{
			System.Uri uri;
			// Anything that is not an absolute http or https URL is ignored without notice.
			if (System.Uri.TryCreate(url, System.UriKind.Absolute, out uri)
				&& (uri.Scheme == System.Uri.UriSchemeHttp || uri.Scheme == System.Uri.UriSchemeHttps))
			{
				System.Diagnostics.Process.Start(url);
			}
		}

	}
}
