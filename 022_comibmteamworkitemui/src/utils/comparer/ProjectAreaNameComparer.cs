/*
 * Orders project area working copies by name, then by their parent connection's name when the
 * names compare equal, putting null names last.
 */
namespace com.ibm.team.workitem.ui.utils.comparer
{
	public class ProjectAreaNameComparer : System.Collections.Generic.IComparer<com.ibm.team.process.common.ProjectAreaWorkingCopy>
	{

		public int Compare(com.ibm.team.process.common.ProjectAreaWorkingCopy A, com.ibm.team.process.common.ProjectAreaWorkingCopy B)
		{
			string aName = A.DTO.Name;
			// A null name on A returns 1 before B is checked, so A sorts after B.
			if (aName == null)
			{
				return 1;
			}
			string bName = B.DTO.Name;
			if (bName == null)
			{
				return -1;
			}
			int num = string.Compare(aName, bName);
			if (num == 0)
			{
				string aContext = A.Parent.ConnectionInfo.Name;
				if (aContext == null)
				{
					return 1;
				}
				string bContext = B.Parent.ConnectionInfo.Name;
				if (bContext == null)
				{
					return -1;
				}
				// Two areas with equal names are ordered by connection name, using the same null
				// rule.
				num = string.Compare(aContext, bContext);
			}
			return num;
		}
	}


} //end of root namespace
