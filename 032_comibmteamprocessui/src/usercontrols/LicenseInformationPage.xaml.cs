/*
 * Lists client access licenses and shows details and web links for the selected one.
 * FillInLicenseDetails appends one item per license, swaps the progress indicator for the list,
 * binds the list and fills the details for any item already selected. Each later selection change
 * fills product, edition and status again and rebuilds the two links. The link URLs are kept in
 * fields that the click handlers read at click time. OpenWebLink launches only http or https
 * addresses.
 */
namespace com.ibm.team.process.ui.usercontrols
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using com.ibm.team.process.ui.itemssources;
	using com.ibm.team.repository;
	using com.ibm.team.foundation.ui;
	using com.ibm.team.repository.common;
	using com.ibm.team.process.ui.resources;
	using com.ibm.team.process.ui.dialogs;
	using System.Diagnostics;
	using com.ibm.team.RTC.NET.diagnostic;

	public partial class LicenseInformationPage : UserControl
	{
		/// <summary>
		/// This class never clears the items, so each FillInLicenseDetails call adds to whatever is
		/// already listed.
		/// </summary>
		public WorkerThreadObservableCollection<ListBox_CALDetailItem> CALDetailItems = new WorkerThreadObservableCollection<ListBox_CALDetailItem>();
		
		/// <summary>
		/// URLs for the item whose links were last built; the click handlers read these fields, not
		/// the hyperlink's NavigateUri.
		/// </summary>
		private string moreInfoLink ;
		private string buyCALLink ;

		public LicenseInformationPage()
		{
			InitializeComponent();
		}

		private void ListBox_CALs_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox_CALDetailItem selectedItem = _ListBox_CALs.SelectedItem as ListBox_CALDetailItem;
			if (selectedItem != null) 
			{
				SetDetails(selectedItem);
			}
		}

		public void FillInLicenseDetails(ContributorLicenseTypeDTO[] licenses)
		{
			// A null or empty array adds nothing, but the list still replaces the progress
			// indicator.
			if (licenses != null && licenses.Length > 0)
			{
				foreach (ContributorLicenseTypeDTO license in licenses)
				{
					CALDetailItems.Add(new ListBox_CALDetailItem(license));
				}
			}

			_ListBox_CALs.Visibility = Visibility.Visible;
			_Progress_Border.Visibility = Visibility.Hidden;
			_Text_Block_Block_Progress.Visibility = Visibility.Hidden;
			_ListBox_CALs.ItemsSource = CALDetailItems;
			
			// SelectedItem is null unless the list already selects an item on binding; in that
			// case the details stay blank until the user picks one.
			ListBox_CALDetailItem initialSelectedItem = _ListBox_CALs.SelectedItem as ListBox_CALDetailItem;
			if (initialSelectedItem != null) 
			{
				SetDetails(initialSelectedItem);
			}
		}

		private void SetDetails(ListBox_CALDetailItem item)
		{
			ContributorLicenseTypeDTO client = item.Handle;
			if (client != null)
			{
				_Text_Block_Product.Text = client.ProductName;
				_Text_Box_Description.Text = client.Description;
				// Trial licenses show the fixed trial label in place of the variant name.
				if (client.Trial)
				{
					_Text_Block_Edition.Text = ProcessUIResources.Trial_Edition_CAL;
				}
				else
				{
					_Text_Block_Edition.Text = client.VariantName;
				}
				
				// A non-null DisabledReason is formatted into the deactivated status text; a null
				// one shows the activated status.
				if (client.DisabledReason != null)
				{
					_Text_Block_Status.Text = String.Format(ProcessUIResources.Deactivated_CAL, client.DisabledReason);
				}
				else 
				{
					_Text_Block_Status.Text = ProcessUIResources.Activated_CAL;
				}
				
				CreateLinks(item);
			}
		}

		private void CreateLinks(ListBox_CALDetailItem item)
		{
			//	Create links for More Info
			try
			{
				ContributorLicenseTypeDTO client = item.Handle;

				string moreInfoString = String.Format(ProcessUIResources.More_Info_CAL, client.ProductName);
				Run run1 = new Run(moreInfoString);
				Hyperlink link1 = new Hyperlink(run1);
				// new Uri throws on a null or relative InfoURL; the catch below then logs a
				// warning, and both text blocks keep the previous item's links because nothing has
				// been cleared yet.
				link1.NavigateUri = new Uri(client.InfoURL);
				moreInfoLink = client.InfoURL;
				link1.Name = "UrlForMoreInfoLink";
				link1.Click += new RoutedEventHandler(NavigateToMoreInfo);
				// Clearing first keeps one link per text block across selection changes.
				_Text_Block_Info.Inlines.Clear();
				_Text_Block_Info.Inlines.Add(link1);

				// Create the link for the Buy This CAL Info
				string buyCALString = String.Format(ProcessUIResources.Buy_CAL, item.Name);
				Run run2 = new Run(buyCALString);
				Hyperlink link2 = new Hyperlink(run2);
				link2.Name = "UrlForBuyLink";
				// buyCALLink is assigned before its Uri is built, so an invalid BuyURL still
				// replaces the field, which OpenWebLink then rejects on click.
				buyCALLink = client.BuyURL;
				link2.NavigateUri = new Uri(buyCALLink);
				link2.Click += new RoutedEventHandler(NavigateToBuy);
				_Text_Block_Buy.Inlines.Clear();
				_Text_Block_Buy.Inlines.Add(link2);
			}
			catch (Exception e)
			{
				RTCTrace.Msg(TraceLevel.Warning, "Error creating more infor and buy links " + e);
			}
		}


		private void NavigateToMoreInfo(object sender, RoutedEventArgs e)
		{
			OpenWebLink(moreInfoLink);
		}

		private void NavigateToBuy(object sender, RoutedEventArgs e)
		{
			OpenWebLink(buyCALLink);
		}

		/// <summary>
		/// Non-http(s) or relative links are logged as warnings instead of being opened.
		/// </summary>
		private static void OpenWebLink(string link)
		{
			Uri uri;
			if (Uri.TryCreate(link, UriKind.Absolute, out uri)
				&& (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
			{
				System.Diagnostics.Process.Start(link);
			}
			else
			{
				RTCTrace.Msg(TraceLevel.Warning, "Ignoring link that is not an http or https URL: " + link);
			}
		}
	}
}
