/*
 * Adds an ignore-reason property to the general resource extender without touching its DTO; the
 * property is hidden from the property grid and always returns the unknown-value resource string.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
	/// <summary>
	/// Extender class for ignored resources.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[GuidAttribute("A46B6819-EFE4-4b61-82D8-CED4071348F4")]
	public class IgnoredResourceExtender : ResourceExtender, IIgnoredResourceExtender
	{
		#region IIgnoredResourceExtender Members

		[Browsable(false)]
		[GlobalCategoryAttribute("Jazz")]
		public string IgnoredDueTo
		{
			get
			{
				return ScmUIResources.VALUE_UNKNOWN;
			}
		}
		#endregion
	}
}
