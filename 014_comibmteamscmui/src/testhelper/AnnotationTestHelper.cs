/*
 * Lets tests start annotation of a file through the shared AnnotationUtils instance, passing null
 * as the first and last arguments.
 */
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.scm.ui.util;

namespace com.ibm.team.scm.ui.testhelper
{
	public class AnnotationTestHelper
	{
		public static void InvokeAnnotate(FileItemWrapper wrapper, string filePath, bool isRemoteFile)
		{
			AnnotationUtils.Instance.BeginAnnotate(null, wrapper, filePath, isRemoteFile, null);
		}
	}
}
