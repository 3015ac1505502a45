/*
 * Options page whose content is a SandboxOptionUI control, chosen by passing that type to the base
 * page.
 */
using System.Runtime.InteropServices;
using com.ibm.team.foundation.preference.pages;
using com.ibm.team.scm.ui.preferences.ui;

namespace com.ibm.team.scm.ui.preferences.pages
{
	[Guid("B1D5E1D0-3C34-4105-A06D-D7C4CF296333")]
	internal class SandboxOptionsPage : TeamConcertOptionPage
	{
		public SandboxOptionsPage()
			: base(typeof(SandboxOptionUI))
		{
		}
	}
}
