using System;
using System.Collections.Generic;

namespace com.ibm.team.scm.common.events
{
    // Sent by the Util helper when the data section of an error dto contains json
    // that matches the ProxyErrorData or Proxy Exception data dto structures and
    // the property of the items referenced contain ids of resources that need to
    // be unlocked.
    public class ResourceUnlockEventArgs : EventArgs
    {
        // This class is not in DTOs because the DTOs should never be used directly off
        // from the DTO assemblies by consumers.  The ErrorDTO reader is supposed to populate
        // this structure and the information is supposed to just be used within this assembly.

        public List<ResourceData> ResourceList { get; private set; }

        /// <summary>
        /// The list is stored by reference, not copied.
        /// </summary>
        public ResourceUnlockEventArgs(List<ResourceData> resourceList)
        {
            ResourceList = resourceList;
        }

        // Nested class
        public class ResourceData
        {
            
            // itemId of the resource
            public string ItemId { get; private set; }

            // associated componentId of the resource
            public string ComponentId { get; private set; }

            // associated stream/workspaceID of the resource
            public string StreamId { get; private set; }

            // repository URL the resource is from
            public string RepositoryURL { get; private set; }

            
            /// <summary>
            /// Each value is stored as given; none is checked.
            /// </summary>
            public ResourceData(string repositoryURL, string itemId, string componentId, string streamId)
            {
                RepositoryURL = repositoryURL;
                ItemId = itemId;
                ComponentId = componentId;
                StreamId = streamId;
            }
 
        }
    }
}
