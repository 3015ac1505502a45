using System;
using com.ibm.team.scm.ui.extender;

namespace com.ibm.team.scm.ui.jazzproperties
{
    /// <summary>
    /// The properties that the IDE's properties window shows for a resource of a sandbox; each
    /// extender fills them in from what it knows of the resource.
    /// </summary>
    public abstract class AbstractResourceExtender
    {
        public abstract String Provider { get; }

        public abstract String LocationUri { get; }

        public abstract String WebUrl { get; }

        public abstract String LocalFullPath { get; }

        public abstract String RemotePath { get; }

        public abstract String State { get; }

        public abstract String RepositoryUri { get; }

        public abstract String Sandbox { get; }

        public abstract String ShareRoot { get; }

        public abstract String RepositoryWorkspaceName { get; }

        public abstract String ComponentName { get; }

        public abstract String ReadAccess { get; }

        public abstract PropertyDictionary UserProperties { get; set; }

        public abstract UUIDs ShowUUIDs { get; }

        /// <summary>
        /// The resource changed: what is shown must be read again.
        /// </summary>
        public abstract void MarkDirty();

        /// <summary>
        /// Sends the edits made to the properties.
        /// </summary>
        public abstract void Apply();

        /// <summary>
        /// Drops the edits not yet sent.
        /// </summary>
        public abstract void Clear();
    }
}
