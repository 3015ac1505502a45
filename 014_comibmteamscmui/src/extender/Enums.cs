using System.Runtime.InteropServices;

namespace com.ibm.team.scm.ui.extender
{
    /// <summary>
    /// This interface presents Jazz specific properties for Jazz frimware.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IResourceExtender
    {
        /// <summary>
        /// Returns the provider of the extended resource.
        /// </summary>
        /// <returns>string</returns>
        string Provider
        {
            get;
        }

        /// <summary>
        /// Returns the sandbox url
        /// </summary>
        /// <returns>string</returns>
        string LocationUri
        {
            get;
        }

        /// <summary>
        /// Returns the web url of the extended resource.
        /// </summary>
        /// <returns>string</returns>
        string WebUrl
        {
            get;
        }

        /// <summary>
        /// Returns the relative path to the extended resource
        /// </summary>
        /// <returns>string</returns>
        string LocalFullPath
        {
            get;
        }

        /// <summary>
        /// Returns the remote path for the resource. 
        /// </summary>	
        /// <returns>string</returns>
        string RemotePath
        {
            get;
        }

        /// <summary>
        /// Returns the state of the extended resource. 
        /// There are 3 possible states: shared, local and remote. 
        /// </summary>
        /// <returns>string</returns>
        string State
        {
            get;
        }

        /// <summary>
        /// Returns the URL to the repository.
        /// </summary>
        /// <returns>String</returns>
        string RepositoryUri
        {
            get;
        }

        /// <summary>
        /// Returns the absolute path to the sandbox directory.
        /// </summary>
        /// <returns>String</returns>
        string Sandbox
        {
            get;
        }

        /// <summary>
        /// Returns the path to the shared folder.
        /// </summary>
        /// <returns>String</returns>
        string ShareRoot
        {
            get;
        }

        /// <summary>
        /// Returns the name of the connected repository workspace.
        /// </summary>
        /// <returns>String</returns>
        string RepositoryWorkspaceName
        {
            get;
        }

        /// <summary>
        /// The name of the component of the connected repository workspace.
        /// </summary>
        /// <returns>String</returns>
        string ComponentName
        {
            get;
        }

        /// <summary>
        /// Returns the user definable properties.
        /// </summary>
        /// <returns>PropertyDictionary</returns>
        PropertyDictionary UserProperties
        {
            get;
        }

        /// <summary>
        /// Read as an expandable group of IDs in the property grid.
        /// </summary>
        UUIDs ShowUUIDs
        {
            get;
        }
    }

    /// <summary>
    /// The interface IFileResourceExtender.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IFileResourceExtender
    {
        /// <summary>
        /// Return the extender object for file properties
        /// </summary>
        FileProperties FileProperties
        {
            get;
        }
    }

    /// <summary>
    /// The interface IIgnoredResourceExtender.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IIgnoredResourceExtender
    {
        /// <summary>
        /// Returns the ignore pattern causing the resource to be ignored.
        /// </summary>
        string IgnoredDueTo
        {
            get;
        }

    }

}
