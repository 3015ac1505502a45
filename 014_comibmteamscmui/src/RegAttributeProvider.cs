/*
 * Defines two registration attributes that write entries into the Visual Studio registration
 * context when the package class they decorate is registered, and remove them again on
 * unregistration. ProvideToolsOptionsPageVisibility makes a Tools Options page visible under a
 * command UI context by writing a value named after that context's GUID. ProvideSolutionProps
 * writes a SolutionPersistence subkey named after a property, whose default value is the decorated
 * component's GUID. Each attribute builds the same key path in Register and Unregister, so removal
 * undoes exactly what registration wrote.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.options;
using com.ibm.team.scm.client;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows;
using System.Security.Cryptography;
using com.ibm.team.repository.common;
using System.Windows.Controls;

#pragma warning disable 1591


namespace com.ibm.team.scm.ui
{
    // This attribute takes a tools options page's category name
    // and page name as parameters and registers it to be visible in
    // the specified UIContext.
    [AttributeUsage(AttributeTargets.Class,AllowMultiple = true, Inherited = true)]
    public sealed class ProvideToolsOptionsPageVisibility : RegistrationAttribute
    {
        private string categoryName;
        private string pageName;
        private Guid commandUIGuid;

        public ProvideToolsOptionsPageVisibility(string categoryName, string pageName, string commandUIGuid)
            : base()
        {
            this.categoryName = categoryName;
            this.pageName = pageName;
            // new Guid throws FormatException for a string that is not a GUID, so a bad argument
            // fails when the attribute is instantiated, before anything is written.
            this.commandUIGuid = new Guid(commandUIGuid);
        }

        public String CategoryName
        {
            get { return this.categoryName; }
        }

        public String PageName
        {
            get { return this.pageName; }
        }

        public Guid CommandUIGuid
        {
            get { return this.commandUIGuid; }
        }

        private string RegistryPath
        {
            // For example, category "Source Control" and page "Jazz" give ToolsOptionsPages\Source
            // Control\Jazz\VisibilityCmdUIContexts; the invariant culture keeps the path the same
            // on every locale.
            get { return string.Format(CultureInfo.InvariantCulture, @"ToolsOptionsPages\{0}\{1}\VisibilityCmdUIContexts", this.CategoryName, this.PageName); }
        }

        public override void Register(RegistrationAttribute.RegistrationContext context)
        {
            context.Log.WriteLine(String.Format(CultureInfo.CurrentCulture, "Opt.Page Visibility:\t{0}\\{1}, {2}\n", this.CategoryName, this.PageName, CommandUIGuid.ToString("B")));
            using (Key optionsKey = context.CreateKey(RegistryPath))
            {
                // The value name is the braced GUID and its data is 1, so several instances of
                // this attribute on one class add separate values under the same key.
                optionsKey.SetValue(this.CommandUIGuid.ToString("B"), 1);
            }
        }

        public override void Unregister(RegistrationAttribute.RegistrationContext context)
        {
            // Only this context's value is removed, which leaves the key and the values written by
            // other instances in place.
            context.RemoveValue(RegistryPath, this.CommandUIGuid.ToString("B"));
        }
    }

	// registration of solution properties used to share a project tree
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	sealed class ProvideSolutionProps : RegistrationAttribute
	{
	   private string propName;

	   public ProvideSolutionProps(string propName)
	   {
		  this.propName = propName;
	   }

	   public override void Register(RegistrationContext context)
	   {
		  context.Log.WriteLine(string.Format(CultureInfo.InvariantCulture, "ProvideSolutionProps: ({0} = {1})", context.ComponentType.GUID.ToString("B"), PropName));

		  Key childKey = null;
		  // The finally block closes the key even if SetValue throws; the null check covers
		  // CreateKey throwing before childKey is assigned.
		  try
		  {
			 childKey = context.CreateKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", "SolutionPersistence", PropName));
			 // An empty value name sets the key's default value.
			 childKey.SetValue(String.Empty, context.ComponentType.GUID.ToString("B"));
		  }
		  finally
		  {
			 if (childKey != null) { childKey.Close(); }
		  }
	   }

	   public override void Unregister(RegistrationContext context)
	   { 
		  // Unlike registration, this removes the whole property subkey.
		  context.RemoveKey(string.Format(CultureInfo.InvariantCulture, "{0}\\{1}", "SolutionPersistence", PropName));
	   }

	   public string PropName
	   { get { return propName; } }
	}
}
