using System;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;


namespace com.ibm.team.foundation.ui.editors {
	/// <summary> Based on the Microsoft implementation of a primary VSProject, allows clients to sepcify the primary
	/// hierartchy that they should be displayed in the Microsoft CodeWindowManager solution.
	/// </summary>    
	[Guid("60EDCF59-7B4B-4ebc-B34E-F218694B2402"), ComVisible(true)]
	public interface IUIHierarchyProvider {
		/// <summary> Return the UI hierarhcy associated with the UI type being shown to the user. </summary>
		IVsUIHierarchy GetUIHierarchy();
	}
}
