using System;
using System.Collections.Generic;

namespace com.ibm.team.filesystem.common.exceptions
{
    /// <summary>
    /// A workspace whose sandbox copy no longer matches it: the components named have to be
    /// reloaded before the operation can go on.
    /// </summary>
    public class WorkspaceOutofSyncException : Exception
    {
        public WorkspaceOutofSyncException(String message, List<String> outOfSyncComponents) : base(message)
        {
            OutOfSyncComponents = outOfSyncComponents ?? new List<String>();
        }

        public List<String> OutOfSyncComponents { get; private set; }
    }
}
