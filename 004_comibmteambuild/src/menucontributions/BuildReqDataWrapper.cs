/*
 * Carries a build request for one definition: the wrapper, a personal-build flag and lists of new
 * or changed and removed properties. RepoURL and DefintionID read through Wrapper on each access,
 * so they throw while Wrapper is null.
 */
using System.Collections.Generic;
using com.ibm.team.build.client.wrappers;

namespace com.ibm.team.build.menucontributions
{
    class BuildReqDataWrapper
    {
        public BuildDefinitionWrapper Wrapper { get; set; }

        public string RepoURL { get { return Wrapper.RepositoryURL; } }

        public string DefintionID { get { return Wrapper.Id; } }

        public bool PersonalBuild { get; set; }

        public List<BuildPropertyData> NewModifiedProperties { get; set; }
        
        public List<BuildPropertyData> RemovedProperties { get; set; }

        public BuildReqDataWrapper (BuildDefinitionWrapper wrapper)
	    {
            Wrapper = wrapper;
	    }
    }
}
