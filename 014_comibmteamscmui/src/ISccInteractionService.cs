using System;
using System.Runtime.InteropServices;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.scm.ui
{
	/// <summary>
	/// The SccInteractionService class provides services for Source Control dialogs,
	/// wizards and dialogs.
	/// </summary>
	[Guid("A85369EE-2B9C-4f96-85B0-1D6BE01AEAA8")]
	[ComVisible(true)]
	public interface ISccInteractionService
	{
		/// <summary>
		/// Gets the sandbox location (for a bound project). Lets user bind to a repository
		/// workspace to determine the proper location
		/// </summary>
		Nullable<bool> GetSandboxLocation(ref String sandbox);

		/// <summary>
		/// Run operation with a progress viewer
		/// </summary>
		///
		/// <param name="title"></param>
		/// <returns></returns>
		IProgressViewer GetProgressViewer(String title);

		/// <summary>
		/// general method providing Source Control dialogs, wizards or dialogs.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="output"></param>
		/// <returns></returns>
		bool GetWizardOutput(WizardInput input, out WizardOutput output);
	}
}
