/*
 * Validating parameter wrapper for a local change compare: repository URL, sandbox and file path,
 * item type, item id, state id, external tool and compare properties.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;

namespace com.ibm.team.filesystem.service.rest
{
    public class ParmsShowLocalChangeCompare : IValidatingParameterWrapper
	{
	public string repositoryUrl;
    public string sandboxPath;
    public string path;
    public string versionableItemType;
    public string itemId;
    public string stateId;
    public string externalCompareTool;
    public string compareProperties;


    }
}
