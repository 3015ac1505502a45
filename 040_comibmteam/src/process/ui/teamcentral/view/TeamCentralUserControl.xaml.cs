using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.usercontrols.expander;
using com.ibm.team.process.ui.events;
using com.ibm.team.process.ui.teamcentral.resources;

namespace com.ibm.team.process.ui.teamcentral.view 
{
	/// <summary>
	/// Interaction logic for TeamCentralUserControl.xaml
	/// </summary>
	public partial class TeamCentralUserControl : UserControl
	{
		private SectionCollection sections;
		private ExpanderChildrenComputer sectionProvider;

		public TeamCentralUserControl()
		{
			InitializeComponent();

			//Binds the team central user control to the data context,
			//so it can use commands and other properties of the SectionCollection
			sections = new SectionCollection();
			this.DataContext = sections;
			
			sectionProvider = new ExpanderChildrenComputer(Dispatcher);

			// load team central sections in background
			this.Loaded += new RoutedEventHandler(TeamCentralUserControl_Loaded);
		}

		/// <summary>
		/// Loaded can fire again each time the control re-enters the visual tree; the sections are
		/// loaded on the first only, so they are not added twice.
		/// </summary>
		private void TeamCentralUserControl_Loaded(object sender, RoutedEventArgs e)
		{
			this.Loaded -= TeamCentralUserControl_Loaded;
			VsStatusbarProgressViewer viewer = new VsStatusbarProgressViewer(this, TeamCentralResources.TeamCentralUserControl_Loading);
			OperationRunner<SectionCollection, List<ExpanderItem>> runner = new OperationRunner<SectionCollection, List<ExpanderItem>>(viewer);
			// The loader gets the same collection that is bound as DataContext, so added sections
			// appear in the list.
			runner.Run(LoadSectionsInBackground, sections, SectionsLoaded);
		}

		/// <summary>
		/// Runs through the operation runner, off the UI thread, with the status-bar viewer
		/// reporting progress.
		/// </summary>
		private List<ExpanderItem> LoadSectionsInBackground(SectionCollection input, IProgressMonitor monitor)
		{
			return ProcessUIEventMediator.DefaultInstance.RaiseTeamCentralLoadedEvent(sectionProvider, monitor);
		}

		/// <summary>
		/// A cancelled load is dropped silently. An error is only traced and adds nothing. A null
		/// result with no error is ignored.
		/// </summary>
		private void SectionsLoaded(SectionCollection input, List<ExpanderItem> result, bool isCancelled, Exception error)
		{
			if(isCancelled)
				return;
			if(error != null)
			{
				com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(TraceLevel.Error, "Error while loading Team Central sections.\n" + error);
			}
			else if(result != null)
			{
				input.AddAndSortList(result);
				UpdateShowHideMenuItems();
			}
		}

		/// <summary>
		/// Removes the section from the view; false when the view does not show it.
		/// </summary>
		public bool DeleteSection(AbstractExpanderItem section)
		{
			bool deleted = sections.Remove(section);
			if (deleted)
			{
				UpdateShowHideMenuItems();
			}
			return deleted;
		}

		/// <summary>
		/// Lists each section that can be hidden in the view's context menu, by its name, checked
		/// while it is shown; a click shows or hides it.
		/// </summary>
		public void UpdateShowHideMenuItems()
		{
			ContextMenu menu = new ContextMenu();
			foreach (AbstractExpanderItem section in sections.OfType<AbstractExpanderItem>())
			{
				AbstractExpanderItem item = section;
				MenuItem entry = new MenuItem { Header = item.Name, IsCheckable = true, IsChecked = item.SectionVisible };
				entry.Click += (sender, e) => item.SectionVisible = entry.IsChecked;
				menu.Items.Add(entry);
			}
			TeamCentralRoot.ContextMenu = menu;
		}
	}
}
