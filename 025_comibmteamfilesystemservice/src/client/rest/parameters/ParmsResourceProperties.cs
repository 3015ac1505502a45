using System;
using com.ibm.team.foundation.dtos;

namespace com.ibm.team.filesystem.client.rest.parameters
{
    /// <summary>
    /// A change of a resource's properties; a field left null keeps its value.
    /// replacementProperties, when given, replaces all the user properties.
    /// </summary>
    public class ParmsResourcePropertyChange : IValidatingParameterWrapper
    {
        public string lineDelimiter;
        public string mimeType;
        public string symlinkType;
        public ParmsProperty[] replacementProperties;
    }

    public class ParmsProperty : IValidatingParameterWrapper
    {
        public string propertyName;
        public string propertyValue;
    }
}
