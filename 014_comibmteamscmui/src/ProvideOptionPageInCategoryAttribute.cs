using System;
using System.Globalization;
using com.ibm.team.scm.ui.resources;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui
{
	/// <summary>
	/// This attribute adds an option page to the Tools/Options dialog under a custom category.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	internal class ProvideOptionPageInCategoryAttribute : ProvideOptionDialogPageAttribute
	{
		/// <summary>
		/// The base gets "#" plus the resource id, e.g. id 113 becomes "#113", a string resource
		/// reference.
		/// </summary>
		private const string HASH = "#";
		private const string FORMAT_B = "B";

		private const string PACKAGE = "Package";
		private const string PAGE = "Page";
		private const string NO_SHOW_ALL_VIEW = "NoShowAllView";
		/// <summary>
		/// Expands to ToolsOptionsPages\&lt;category&gt;\&lt;page&gt;; the category node is shared
		/// with other pages.
		/// </summary>
		private const string TOOLS_OPTIONS_PAGES = @"ToolsOptionsPages\{0}\{1}";

		private string _categoryName = null;
		private string _pageName = null;
		private bool _noShowAllView = false;//Default behavior. - to show the "All" view in the dialog box

		/// <summary>
		/// Initializes a new instance of a ProvideOptionPageInCategory attribute class.
		/// </summary>
		/// <param name="pageType">The type of the option page to display in the Tools/Options dialog box.</param>
		/// <param name="categoryName">The category to place the option page node under within the Tools/Options dialog.</param>
		/// <param name="pageName">The name of the child option page node to display within the Tools/Options dialog.</param>
		/// <param name="pageNameResourceID">The resource id of the pageName.</param>
		public ProvideOptionPageInCategoryAttribute(Type pageType, string categoryName, string pageName, short pageNameResourceID)
			:base(pageType, HASH + pageNameResourceID.ToString())
		{
			// Both names go into the registry path, so null is rejected before any key is built.
			if (categoryName == null) 
			{
				throw new ArgumentNullException("categoryName");
			}
			if (pageName == null) 
			{
				throw new ArgumentNullException("pageName");
			}

			_categoryName = categoryName;
			_pageName = pageName;
		}

		/// <summary>
		/// Gets or sets value that indicates whether to display custom pages in the Tools/Options dialog.
		/// </summary>
		public bool NoShowAllView
		{
			get { return _noShowAllView; }
			set { _noShowAllView = value; }
		}

		/// <summary>
		/// Represents a unique identifier for this Attribute class. Each instance is its own
		/// identifier, so that any number of these attributes can be applied.
		/// </summary>
		public override object TypeId 
		{
			get 
			{
				// Returning the instance makes each applied attribute distinct, which
				// AllowMultiple needs so several pages can be registered on one class.
				return this;
			}
		}

		/// <summary>
		/// Gets the category name.
		/// </summary>
		public string CategoryName 
		{
			get 
			{
				return _categoryName;
			}
		}

		/// <summary>
		/// Gets the page name.
		/// </summary>
		public string PageName 
		{
			get 
			{
				return _pageName;
			}
		}

		/// <summary>
		/// A utility method to return the string used to describe this attribute in the registration file.
		/// This string is used during installation to update the Windows registry.
		/// The registry key of such a page will be:
		/// ToolsOptionsPages\CategoryName\PageName
		/// </summary>
		private string RegistryPath
		{
			get 
			{
				// Invariant culture keeps the key path independent of the installing machine's
				// locale.
				return string.Format(CultureInfo.InvariantCulture, TOOLS_OPTIONS_PAGES, CategoryName, PageName);
			}
		}

		/// <summary>
		/// When overridden in a derived class, registers the object.
		/// </summary>
		/// <param name="context">Provides services for managing the registration of packages, object factories, and a
		/// variety of resources.</param>
		public override void Register(RegistrationAttribute.RegistrationContext context)
		{
			// Log text only; the format string comes from resources and takes category then page.
			context.Log.WriteLine(string.Format(ScmUIResources.Reg_NotifyOptionPage, CategoryName, PageName));

			using (RegistrationAttribute.Key childKey = context.CreateKey(RegistryPath))
			{
				//Setting the resource id value
				childKey.SetValue(string.Empty, base.PageNameResourceId);

				// Need to embed our package's guid, since our page will be hosted by our package.
				// We specify "B", the format enclosed in braces
				childKey.SetValue(PACKAGE, context.ComponentType.GUID.ToString(FORMAT_B));

				// When Visual Studio wants to load our page, we need to tell it the guid of the page to create
				// - this has nothing to do with the pageName that we used when creating our key. We've got a
				// method which returns the guid - so we just pull it from there.
				childKey.SetValue(PAGE, base.PageType.GUID.ToString(FORMAT_B));

				// The value is written only when set; leaving it out keeps the "All" view shown.
				if (_noShowAllView)
				{
					childKey.SetValue(NO_SHOW_ALL_VIEW, 1);
				}
			}
		}

		/// <summary>
		/// When overridden in a derived class, unregisters the object.
		/// </summary>
		/// <param name="context">Provides services for managing the registration of packages, object factories, and
		/// a variety of resources.</param>
		public override void Unregister(RegistrationAttribute.RegistrationContext context)
		{
            // Only the page key is removed; the shared category parent stays for other pages
            // registered under it.
            context.RemoveKey(RegistryPath); // can not remove the parent, or it fails when someone else also uses this.
		}
	}
}
