/*
 * Adds an ignore-reason property to the file extender; it is hidden from the property grid and
 * returns only the unknown-value resource string, while file properties come from
 * FileResourceExtender.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
	/// <summary>
	/// Extender class for ignored files.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	[GuidAttribute("A68AFD4C-C138-4e47-BF84-22107DD1A7BF")]
	public class IgnoredFileResourceExtender : FileResourceExtender, IIgnoredResourceExtender
	{
		#region IIgnoredResourceExtender Members

		[GlobalCategoryAttribute("Jazz")]
		[Browsable(false)]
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
