/*
 * Validating parameter wrapper naming a versionable within a component of a workspace, with a
 * three-way compare flag and external tool settings. A nested wrapper of the same kind replaces
 * those settings with a property change detail id.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;

namespace com.ibm.team.filesystem.service.rest
{
    public class ParmsShowVersionableChangeCompare : IValidatingParameterWrapper
	{
	public ParmsWorkspace workspace;
    public string componentId;
    public string versionableId;
    public bool useThreeWayCompare;
    public string externalCompareTool;
    public string compareProperties;

       	public class ParmsShowPropertyChangeDetailCompare : IValidatingParameterWrapper
		{
		public ParmsWorkspace workspace;
    public string componentId;
    public string versionableId;
    public string propertyChangeDetailId;
    

		}
    
	}



}
