/*
 * Holds one baseline set (snapshot) as a working copy: its id, name, owning workspace and
 * repository, plus the baselines it contains. The baseline list starts empty and is filled by
 * callers through the Baselines property.
 */
using com.ibm.team.repository.common;
using System.Collections.Generic;

namespace com.ibm.team.scm.common
{
	public class BaselineSetWorkingCopy
    {
		private List<BaselineWorkingCopy> baselines = new List<BaselineWorkingCopy>();

		
        public BaselineSetWorkingCopy(string baselineSetId, string baselineSetName, Workspace workspace, ITeamRepository repository )
		{		
            Owner = workspace;
            Repository = repository;
            Name = baselineSetName;
            ItemId = baselineSetId;
		}

        public string Name { get; set; }
        public string ItemId { get; set; }
        public Workspace Owner { get; set; }
        public ITeamRepository Repository { get; set; }
        /// <summary>
        /// Getter only, so callers add to and remove from this one list but cannot replace it.
        /// </summary>
        public List<BaselineWorkingCopy> Baselines
        {
            get
            {
                return baselines;
            }
        }
    }
}
