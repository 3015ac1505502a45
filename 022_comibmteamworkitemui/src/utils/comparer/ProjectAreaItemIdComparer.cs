/*
 * Treats two project area working copies as equal when their DTO item ids match, for use in hashed
 * collections.
 */
namespace com.ibm.team.workitem.ui.utils.comparer
{
	using global::System.Collections.Generic;
	using com.ibm.team.process.common;

	public class ProjectAreaItemIdComparer : EqualityComparer<ProjectAreaWorkingCopy>
	{
		public override bool Equals(ProjectAreaWorkingCopy x, ProjectAreaWorkingCopy y)
		{
			string xItemId = x.DTO.ItemId;
			string yItemId = y.DTO.ItemId;
			return string.Equals(xItemId, yItemId);
		}

		public override int GetHashCode(ProjectAreaWorkingCopy obj)
		{
			// A null DTO or a null id hashes to 0, so all such entries share one bucket.
			if (obj.DTO == null || obj.DTO.ItemId == null)
			{
				return 0;
			}
			return obj.DTO.ItemId.GetHashCode();
		}
	}
}
