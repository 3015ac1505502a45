using System.Collections.Generic;

namespace com.ibm.team.workitem.ui.wizards.createworkitemcopy
{
    /// <summary>
    /// The attribute types a custom attribute can have, by their type ids.
    /// </summary>
    public static class AttributeTypes
    {
        public static readonly HashSet<string> CUSTOM_ATTRIBUTE_TYPES = new HashSet<string>
        {
            "smallString", "mediumString", "largeString", "mediumHtml", "largeHtml",
            "integer", "long", "decimal", "boolean", "timestamp", "duration",
            "contributor", "category", "deliverable", "interval", "workItem",
            "projectArea", "teamArea", "processArea", "tags", "uri"
        };
    }
}
