/*
 * Validating parameter wrapper for one item compare: repository URL, item type and id, before and
 * after state ids, path hints, label suffixes, external compare tool and compare properties, all
 * as strings.
 */
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.service.resources;

namespace com.ibm.team.filesystem.service.rest
{
    public class ParmsShowItemCompare : IValidatingParameterWrapper
    {
        public string repositoryUrl;
    public string versionableItemType;
    public string itemId;
    public string beforeStateId;
    public string afterStateId;
    public string beforePathHint;
    public string afterPathHint;
    public string beforeLabelSuffix;
    public string afterLabelSuffix;
    public string externalCompareTool;
    public string compareProperties;

       
    }
}
