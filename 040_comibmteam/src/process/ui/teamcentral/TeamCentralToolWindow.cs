/*
 * Hosts the WPF TeamCentralUserControl inside a WinForms ElementHost and returns that host as the
 * tool pane's window. The host and control are created on the first read of Window, so
 * GetTeamCentralView returns null until then.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

using com.ibm.team.process.ui.teamcentral.resources;
using com.ibm.team.process.ui.teamcentral.view;
using com.ibm.team.foundation.ui.wpf;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

namespace com.ibm.team.process.ui.teamcentral
{
	[Guid("8b4d3554-6146-4cf1-a28f-1fa6a2997c7e")]
	public class TeamCentralToolWindow : WpfToolWindowPane
	{
		ElementHost host;
		TeamCentralUserControl control;

		public TeamCentralToolWindow() : base(null)
		{
			this.Caption = TeamCentralResources.ToolWindowTitle;

			//Use version 6 of the team central icon
			this.BitmapResourceID = 301;
			this.BitmapIndex = 6;
		}

		public override IWin32Window Window
		{
			get
			{
				return GetElementHost();
			}
		}
		
		private IWin32Window GetElementHost()
		{
			// Later reads of Window return the same host, so only one control exists per pane.
			if (host == null)
			{
				host = new ElementHost();
				control = new TeamCentralUserControl();
				host.Child = control;
				host.Dock = DockStyle.Fill;
			}
			return host;
		}
		
		public TeamCentralUserControl GetTeamCentralView()
		{
			if(host != null)
			{
				return control;
			}
			return null;
		}
	}
}
