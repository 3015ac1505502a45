using System.Runtime.InteropServices;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
	/// <summary>
	/// Extender class for files
	/// </summary>
	[GuidAttribute("AFD8A578-DFF2-413f-B6D0-FEE40CFC0357")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class FileResourceExtender : ResourceExtender, IFileResourceExtender
	{
		private FileProperties fileProperties;

		/// <summary>
		/// Returns the properties for a file.
		/// </summary>
		/// <returns></returns>
		[GlobalCategoryAttribute("Jazz")]
		[GlobalDisplayNameAttribute("FILE_PROPERTIES")]
		public FileProperties FileProperties
		{
			get
			{
				// A new wrapper per read, so it always holds the DTO as it is now, which may have
				// been refetched.
				return new FileProperties(this, DTO);
			}
		}
	}
}
