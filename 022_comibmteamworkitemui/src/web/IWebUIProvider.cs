/*
 * Declares a COM-visible contract for opening web pages from a plain URI, a Location, or a
 * ResourceLocation with a project area, with overloads that can also say whether to reuse an
 * existing tool window.
 */
using com.ibm.team.process.common;

using System;
using System.Runtime.InteropServices;

using com.ibm.team.workitem.web.location;

namespace com.ibm.team.workitem.ui.web {
	/// <summary>
	/// The fixed Guid gives COM clients a stable interface identity.
	/// </summary>
	[ComVisible(true)]
	[Guid("C3E9E6BB-F368-4b47-B48B-52D828B2AC3E")]
	public interface IWebUIProvider {
        void OpenWebURL(Uri webUrl);

        void OpenWebURL(Location location);

        void OpenWebURL(Location location, Boolean reuseExistingToolWndow);

		void OpenWebURL(ResourceLocation location, ProjectAreaWorkingCopy projectArea);

		void OpenWebURL(ResourceLocation location, ProjectAreaWorkingCopy projectArea, Boolean reuseExistingToolWndow);

    }
}
