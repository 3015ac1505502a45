/*
 * Supplies the objects that the IDE properties window shows for a local path.
 * BasicResourceExtenderProvider chooses an extender class from three facts: whether the path is an
 * existing file, whether SyncCache reports it as ignored, and whether its versionable type is a
 * symbolic link. Every extender reads its values from an IPropertyDataCache built for that path.
 * User property and symlink type edits are staged in that cache, Apply commits them and Clear
 * discards them. The provider keeps each extender it creates by path and subscribes to sync status
 * events, so that a status change on a tracked path marks that extender's cache dirty. Dispose
 * removes the subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ComponentModel;
using com.ibm.team.filesystem.client;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.extender;

namespace com.ibm.team.scm.ui.jazzproperties
{
    /// <summary>
    /// This object extends Microsoft Windows Properties window for displaying properties for Jazz File.
    /// </summary>    
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8E32E37F-5EBA-4ACE-9756-7E5442AFEBD8")]
    public class BasicResourceExtender : AbstractResourceExtender
    {   
        /// <summary>
        /// Dictionary reused to hold the user properties shown in the Properties Dialog
        /// </summary>
        private PropertyDictionary dictionary = new PropertyDictionary();

        /// <summary>
        /// These fields hold site data from whichever Init overload ran. Only the overload that
        /// takes an IExtenderSite sets extenderSite, and the finalizer needs that value to notify
        /// the site.
        /// </summary>
        private string extenderCATID = null;
        private object extendeeObject = null;
        private int siteCookie = 0;
        private EnvDTE.IExtenderSite extenderSite = null;

        /// <summary>
        /// The cache is set only by the constructor that takes one. Every property getter,
        /// MarkDirty, Apply and Clear dereference it, so an extender built without a cache cannot
        /// serve properties.
        /// </summary>
        protected IPropertyDataCache cache = null;
        /// <summary>
        /// Only the Init overload that takes a BasicResourceExtenderProvider stores the provider.
        /// </summary>
        private BasicResourceExtenderProvider extenderProvider = null;
        protected bool isDirty = false;

        private bool isException = false;

        /// <summary>
        /// Constructor
        /// </summary>
        protected BasicResourceExtender() {
            // Entry and exit traces only; the protected constructor sets no state.
            string CMETHNAME = MethodBase.GetCurrentMethod().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod().Name;
            RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Entering " + CMETHNAME);
            RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Leaving " + CMETHNAME);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cache"></param>
        public BasicResourceExtender(IPropertyDataCache cache) : this()
        {
            String CMETHNAME = MethodBase.GetCurrentMethod().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod().Name;
            RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Entering " + CMETHNAME);
            RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Leaving " + CMETHNAME);           
            // Subclasses reach the cache through this protected field. FileProperties and
            // SymlinkProperties are built over the same instance.
            this.cache = cache;
        }

        /// <summary>
        /// Stores the site information required to support properties mechanism
        /// </summary>
        /// <param name="extenderCATID"></param>
        /// <param name="extendeeObject"></param>
        /// <param name="ExtenderCookie"></param>
        /// <param name="extenderProvider"></param>
        public void Init(string extenderCATID, object extendeeObject, int ExtenderCookie, BasicResourceExtenderProvider extenderProvider)
        {
            string CMETHNAME = MethodBase.GetCurrentMethod().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod().Name;
            // The cookie is traced in hex; for example, a cookie of 26 appears as " cookie 0x1A".
            RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Entering " + CMETHNAME + String.Format(" cookie 0x{0:X}", ExtenderCookie));
            this.extenderCATID = extenderCATID;
            this.extendeeObject = extendeeObject;
            this.siteCookie = ExtenderCookie;
            this.extenderProvider = extenderProvider;
            RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Leaving " + CMETHNAME);
        }

        /// <summary>
        /// Stores the site of the IDE's properties window that asked an extender provider for this
        /// extender; the site is told when the extender goes.
        /// </summary>
        public void Init(string extenderCATID, object extendeeObject, EnvDTE.IExtenderSite ExtenderSite, int ExtenderCookie, EnvDTE.IExtenderProvider extenderProvider)
        {
            // The extender provider passed to this overload is not stored.
            this.extenderCATID = extenderCATID;
            this.extendeeObject = extendeeObject;
            this.extenderSite = ExtenderSite;
            this.siteCookie = ExtenderCookie;
        }

        /// <summary>
        /// An extender made for a path alone, outside the properties window: the path is what it
        /// extends, and no site is told when it goes.
        /// </summary>
        public void Init(string strFullPath)
        {
            this.extendeeObject = strFullPath;
        }

        /// <summary>
        /// Exceptions are swallowed here because an exception escaping a finalizer would terminate
        /// the process.
        /// </summary>
        ~BasicResourceExtender()
        {
            // A zero cookie means no properties window site made this extender.
            try
            {
                if (extenderSite != null && siteCookie != 0)
                {
                    extenderSite.NotifyDelete(siteCookie);
                }
            }
            catch { }
        }

        public override void MarkDirty()
        {
            // The provider calls this when a sync status event names this extender's path. The
            // cache owns the dirty state.
            this.cache.MarkDirty();
        }

        ////////////  Properties for .NET Properties Window
        [BrowsableAttribute(false)]
        [GlobalCategoryAttribute("Jazz")]
        public override String Provider
        {
            // This property is hidden from the grid and always returns the unknown placeholder.
            // LocationUri and WebUrl below behave the same way.
            get
            {
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [BrowsableAttribute(false)]
        public override String LocationUri
        {
            get
            {
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [BrowsableAttribute(false)]
        [GlobalCategoryAttribute("Jazz")]
        public override String WebUrl
        {
            get
            {
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }


        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("LOCAL_FULL_PATH_PROPERTY")]
        public override String LocalFullPath
        {
            get
            {
                // The value is returned exactly as cached, with no unknown fallback when it is
                // empty.
                return this.cache.ResourceProps.LocalFullPath;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [BrowsableAttribute(false)]
        public override String RemotePath
        {
            get
            {
                // RemotePath is hidden from the grid. It falls back to the unknown placeholder
                // when the cached path is null or empty.
                if (!String.IsNullOrEmpty(this.cache.ResourceProps.RemotePath))
                {
                    return this.cache.ResourceProps.RemotePath;
                }
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("STATE_PROPERTY")]
        public override String State
        {
            get
            {
                // Collects the state flags in a fixed order: shared, local, remote. For example,
                // an item that is shared and local gives the two resource texts joined with ", ".
                // No flags gives the unknown placeholder.
                IList<String> states = new List<String>();
                if (this.cache.ResourceProps.IsShared)
                {
                    states.Add(SCMUILibraryResources.STATE_SHARED);
                }
                if (this.cache.ResourceProps.IsLocal)
                {
                    states.Add(SCMUILibraryResources.STATE_LOCAL);
                }
                if (this.cache.ResourceProps.IsRemote)
                {
                    states.Add(SCMUILibraryResources.STATE_REMOTE);
                }
                if (states.Count == 0)
                {
                    return SCMUILibraryResources.VALUE_UNKNOWN;
                }
                // The list is copied into an array because String.Join here takes a string array.
                String[] strings = new String[states.Count];
                states.CopyTo(strings, 0);
                return String.Join(", ", strings);
            }
        }


        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("REPOSITORY_URI_PROPERTY")]
        public override String RepositoryUri
        {
            get
            {
                // Falls back to the unknown placeholder when no repository URI is cached.
                if (!String.IsNullOrEmpty(this.cache.ResourceProps.RepositoryURI))
                {
                    return this.cache.ResourceProps.RepositoryURI;
                }
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("SANDBOX_PROPERTY")]
        public override String Sandbox
        {
            get
            {
                // The sandbox path is returned as cached, without a fallback.
                return this.cache.ResourceProps.SandboxPath;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("SHARE_ROOT_PROPERTY")]
        public override String ShareRoot
        {
            get
            {
                // The share root is shown from ResourceProps.Path, with the unknown placeholder
                // when that path is empty.
                if (!String.IsNullOrEmpty(this.cache.ResourceProps.Path))
                {
                    return this.cache.ResourceProps.Path;
                }
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("REPOSITORY_WORKSPACE_PROPERTY")]
        public override String RepositoryWorkspaceName
        {
            get
            {
                // Falls back to the unknown placeholder when no workspace name is cached.
                if (!String.IsNullOrEmpty(this.cache.ResourceProps.WorkspaceName))
                {
                    return this.cache.ResourceProps.WorkspaceName;
                }
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("COMPONENT_PROPERTY")]
        public override String ComponentName
        {
            get
            {
                // Falls back to the unknown placeholder when no component name is cached.
                if (!String.IsNullOrEmpty(this.cache.ResourceProps.ComponentName))
                {
                    return this.cache.ResourceProps.ComponentName;
                }
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("READ_PERMISSION_PROPERTY")]
        public override String ReadAccess
        {
            get
            {
                // Read access is always shown as unknown here.
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("USER_PROPERTIES_TITLE")]
        [Editor(typeof(PropertyDictionaryEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public override PropertyDictionary UserProperties
        {
            get
            {
                // One dictionary instance is cleared and refilled on every read, so a reference
                // returned earlier changes with the next read. A null property array leaves it
                // empty. A repeated key keeps the last value, because the indexer overwrites.
                this.dictionary.Clear();
                com.ibm.team.scm.Property[] properties = this.cache.ResourceProps.UserProperties;
                if (properties != null)
                {
                    foreach (com.ibm.team.scm.Property property in properties)
                    {
                        dictionary[property.Key] = property.Value;
                    }
                }
                return this.dictionary;
            }
            set
            {          
                // The edited dictionary is handed to the cache as a staged change. Apply commits
                // it and Clear discards it.
                this.cache.SetUserProperties(value);
            }
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("SHOW_UUIDS_PROPERTY")]
        public override UUIDs ShowUUIDs
        {            
            get
            {
                // A new UUIDs wrapper over the current cached property data is built on each read.
                return new UUIDs(this.cache.ResourceProps);
            }
        }

        /// <summary>
        /// Apply the changes.
        /// </summary>
        public override void Apply()
        {
            // Commits the cache's staged edits.
            this.cache.ApplyChanges();
        }

        /// <summary>
        /// Discard the changes to local editable fields.
        /// </summary>
        public override void Clear()
        {
            // Discards the cache's staged edits without committing them.
            this.cache.ClearChanges();
        }
    }

    /// <summary>
    /// This object extends Microsoft Windows Properties window for displaying properties for Jazz File.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("ABDA6AAC-972B-4C0B-9847-43513BB4DFA2")]
    public class FileResourceExtender : BasicResourceExtender, IFileResourceExtender
    {
        /// <summary>
        /// This constructor leaves the cache null, so the inherited properties cannot be read from
        /// such an instance.
        /// </summary>
        public FileResourceExtender()
            : base()
        {
        }

        public FileResourceExtender(IPropertyDataCache cache)
            : base(cache)
        {
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("FILE_PROPERTIES")]
        public FileProperties FileProperties
        {
            get
            {
                // A new FileProperties object over the shared cache is built on each read, so it
                // always reflects the cache's current data.
                return new FileProperties(this.cache);
            }
        }
    }

    /// <summary>
    /// SCMIgnoredResourceExtender extends PropertiesWindow to display properties for
    /// SCM ignored items in local sandbox. 
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]    
    [Guid("493D6258-AA79-4C53-B526-FD9E951B4CB0")]
    public class IgnoredResourceExtender : BasicResourceExtender, IIgnoredResourceExtender
    {
        [GlobalCategoryAttribute("Jazz")]
        [BrowsableAttribute(false)]
        public String IgnoredDueTo
        {
            get
            {
                // This property is hidden from the grid, and the reason is always shown as
                // unknown.
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public IgnoredResourceExtender() : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public IgnoredResourceExtender(IPropertyDataCache cache) : base(cache)
        {
        }
    }


    /// <summary>
    /// IgnoredFileResourceExtender extends PropertiesWindow to display properties for
    /// files in local sandbox which are ignored by SCM. 
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("7B975778-3576-4330-8173-B6008ACA7649")]
    public class IgnoredFileResourceExtender : FileResourceExtender, IIgnoredResourceExtender
    {
        [GlobalCategoryAttribute("Jazz")]
        [BrowsableAttribute(false)]
        public String IgnoredDueTo
        {
            get
            {
                // Same hidden unknown value as in IgnoredResourceExtender. It is repeated here
                // because this class derives from FileResourceExtender rather than from
                // IgnoredResourceExtender.
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }        

        /// <summary>
        /// Only a cache-taking constructor exists here, so every ignored file extender has a cache.
        /// </summary>
        public IgnoredFileResourceExtender(IPropertyDataCache cache)
            : base(cache)
        {
        }
    }

    /// <summary>
    /// Extends PropertiesWindow to display properties for a symbolic link item
    /// in local sandbox.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F27D1F04-195E-4EF4-8B0A-CD9B7498A2C2")]
    public class SymlinkResourceExtender : BasicResourceExtender, ISymlinkResourceExtender
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SymlinkResourceExtender()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SymlinkResourceExtender(IPropertyDataCache cache)
            : base(cache)
        {
        }

        [GlobalCategoryAttribute("Jazz")]
        [GlobalDisplayNameAttribute("SYMBOLIC_LINK_PROPERTIES")]
        public SymlinkProperties SymlinkProperties
        {
            get
            {
                // A new SymlinkProperties object over the shared cache is built on each read.
                return new SymlinkProperties(this.cache);
            }
        }
    }    

    /// <summary>
    /// Determines the appropriate resource extender to use given a fullfilepath.
    /// </summary>
    public class BasicResourceExtenderProvider : IDisposable
    {
        /// <summary>
        /// a Hashtable containing local path name and an extender to notify it for a possible update 
        /// when cached file sync status changes
        /// </summary>
        Hashtable trackedExtenders = new Hashtable(new com.ibm.team.foundation.core.io.ResilientPathComparer());

        /// <summary>
        /// Name of the extender
        /// </summary>
        private static String extenderName = "ResourceExtender";

        /// <summary>
        /// Fixed for the provider's lifetime. It is passed to every property fetch and to every
        /// cache this provider creates.
        /// </summary>
        private bool computeFully;

        /// <summary>
        /// Constructor
        /// </summary>
        public BasicResourceExtenderProvider(bool computeFully)
        {
            this.computeFully = computeFully;

            String CMETHNAME = MethodBase.GetCurrentMethod().DeclaringType.FullName + "::" + MethodBase.GetCurrentMethod().Name;
            RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Entering " + CMETHNAME);
            // Subscribing here makes the event source hold a reference to this provider until
            // Dispose removes the handler.
            SetupSubscriptions();
            RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Leaving " + CMETHNAME);
        }

        /// <summary>
        /// Extender Name. 
        /// </summary>
        public static String ExtenderName
        {
            get { return extenderName; }
        }

        /// <summary>
        /// CreateExtender creates appropriate class which extends the Files properties name and returns object.
        /// </summary>
        /// <param name="strFullPath">object's path</param>
        /// <returns></returns>

        public BasicResourceExtender CreateExtender(String strFullPath, PROPERTIES_EDIT_MODE mode)
        {
            BasicResourceExtender resourceExtender = null;

            // The sync status is read first. Its Ignored flag decides the extender class for both
            // files and other paths.
            SyncInfo syncStatus = SyncCache.Instance.GetSyncStatus(strFullPath);

            bool isException;
            // Data is computed even for ignored items, and ignored extenders are built with the
            // cache too.
            ResourcePropertyData propData = CreateResourcePropertyData(strFullPath, computeFully, out isException);
            // The cache is built even when the property fetch failed, in which case propData is
            // null.
            IPropertyDataCache cache = PropertyDataCacheFactory.GetPropertyDataCache(strFullPath, propData, computeFully, mode);

            // Decision table. An existing file that is ignored gets IgnoredFileResourceExtender.
            // An existing file of symbolic link type gets SymlinkResourceExtender. Any other
            // existing file gets FileResourceExtender. A path that is not an existing file
            // (File.Exists is false for directories) gets IgnoredResourceExtender if ignored,
            // otherwise BasicResourceExtender.
            if (System.IO.File.Exists(strFullPath))
            {
                if (syncStatus.Ignored)
                {
                    // resource is a shared file, BUT it is "ignored"
                    resourceExtender = new IgnoredFileResourceExtender(cache);
                }
                else
                {
                    bool symbolicLink = IsResourceASymlink(
                        strFullPath,
                        computeFully,
                        isException,
                        propData
                        );
                    
                    if (symbolicLink)
                    {
                        resourceExtender = new SymlinkResourceExtender(cache);
                    }
                    else
                    {
                        resourceExtender = new FileResourceExtender(cache);
                    }
                }
            }
            else if (syncStatus.Ignored)
            {
                resourceExtender = new IgnoredResourceExtender(cache);
            } 
            else
            {
                resourceExtender = new BasicResourceExtender(cache);
            }
            // Tracked by path, so a later sync status change of the file marks its properties dirty.
            trackedExtenders[strFullPath] = resourceExtender;
            // A later call for a path the comparer treats as equal replaces the earlier entry.
            // Only the newest extender for that path is then marked dirty.
            return resourceExtender;
        }

        /// <summary>
        /// private helper to create and return ResourcePropertyData in a Jazz-like manner, catching 
        /// exceptions if need be. Any detected exception is reported to the client caller via the
        /// <c>out</c> parameter <c>isException</c>
        /// </summary>
        /// <param name="strFullPath"></param>
        /// <param name="computeFully"></param>
        /// <param name="isException"></param>
        /// <returns></returns>
        private ResourcePropertyData CreateResourcePropertyData(string strFullPath, bool computeFully, out bool isException)
        {
            // When the fetch reports an exception, its result is dropped and null is returned. The
            // flag still reaches the caller, which passes it to the symlink check.
            ResourcePropertyData resulting = PropertiesGetSetter.GetPropertiesWithProgress(strFullPath, computeFully, out isException);
            if (isException)
            {
                return null;
            }
            return resulting;
        }

        /// <summary>
        /// private helper to determine if client-specified file is a symbolic link
        /// </summary>
        /// <param name="strFullPath"></param>
        /// <param name="computeFully"></param>
        /// <param name="isException"></param>
        /// <param name="resourceDTO"></param>
        /// <returns></returns>
        private bool IsResourceASymlink(string strFullPath, bool computeFully, bool isException, ResourcePropertyData resourceDTO)
        {
            // With no data or a failed fetch, the item is treated as not a symlink, so an existing
            // non-ignored file gets a plain FileResourceExtender.
            if (isException || resourceDTO == null)
            {
                return false;
            }
            // resource is a shared file; find out if it is supposed to be a symbolic link
            return String.Equals(resourceDTO.VersionableItemType, "symbolic_link");
        }

    
        /// <summary>
        /// When cached file's sync status changes, figure out if the updated file is in tracked extenders and tell it to mark dirty
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void SyncCache_SyncStatusEvent(object o, SyncEventsMediator.SyncStatusEventArgs e)
        {
            // Without a copy file area, event paths cannot be turned into full paths, so the whole
            // event is ignored.
            string copyAreaPath = SyncCache.Instance.GetCopyFileArea();
            if (string.IsNullOrEmpty( copyAreaPath))
            {
                return;
            }

            if(e.resourcePaths==null)
                return;

            // Null or empty entries are skipped, and paths with no tracked extender are ignored.
            foreach (string item in e.resourcePaths)
            {
                if (string.IsNullOrEmpty(item))
                    continue;
                
                // Each event path is combined with the copy area into an OS path, so it can match
                // the full-path keys that CreateExtender stored.
                string fullPath = FilesystemClient.DefaultInstance.GetOSPath(copyAreaPath, item,null);

                if (trackedExtenders.ContainsKey(fullPath))
                {
                    BasicResourceExtender extender = trackedExtenders[fullPath] as BasicResourceExtender;
                    extender.MarkDirty();
                }
            }
        }

        private void SetupSubscriptions()
        {
            SyncEventsMediator.DefaultInstance.SyncStatusEvent += SyncCache_SyncStatusEvent;
        }

        private void RemoveSubscriptions()
        {
            SyncEventsMediator.DefaultInstance.SyncStatusEvent -= SyncCache_SyncStatusEvent;
        }

        /// <summary>
        /// IDispose Pattern
        /// </summary>
        public void Dispose() 
        {
            // Dispose only unsubscribes. Extenders already in trackedExtenders stay in the table.
            RemoveSubscriptions();
        }
    }

    /// <summary>
    /// Symlink properties
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SymlinkProperties
    {
        private readonly IPropertyDataCache cache;

        public SymlinkProperties(IPropertyDataCache cache)
        {
            this.cache = cache;
        }

        [GlobalDisplayNameAttribute("DIRECTORY")]
        public bool Directory
        {
            set
            {
                // Stores the enum member name: true gives "Directory" and false gives "File".
                this.cache.SetType(value ? SymlinkType.Directory.ToString() : SymlinkType.File.ToString());
            }
            get
            {
                String symlinkTypeStr = this.cache.SymlinkProps.Type;
                // Parsed without regard to case, so "directory" maps to Directory. A type string
                // that names no SymlinkType member throws.
                SymlinkType symlinkType = (SymlinkType)Enum.Parse(typeof(SymlinkType), symlinkTypeStr, true /* ignore case */);
                return symlinkType == SymlinkType.Directory;
            }
        }

        public override String ToString()
        {
            // An empty string leaves the collapsed row blank in the property grid. The
            // sub-properties appear when the row is expanded.
            return String.Empty;
        }
    }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class UUIDs
    {
        /// <summary>
        /// The property data captured when the wrapper was built. Each getter reads it at call
        /// time.
        /// </summary>
        private ResourcePropertyData dto;

        public UUIDs(ResourcePropertyData dto)
        {
            this.dto = dto;
        }

        [BrowsableAttribute(false)]
        public String RepositoryID
        {
            get
            {
                // The repository id is shown only for a shared item whose repository URI the
                // repository client resolves. Any other case gives the unknown placeholder. The
                // property is hidden from the grid.
                if (this.dto.IsShared)
                {
                    com.ibm.team.repository.client.internalimpl.TeamRepositoryClient repositoryClient = com.ibm.team.repository.client.internalimpl.TeamRepositoryClient.DefaultInstance;
                    com.ibm.team.repository.common.ITeamRepository repository = repositoryClient.GetTeamRepository(this.dto.RepositoryURI);
                    if (repository != null)
                    {
                        return repository.RepositoryId;
                    }
                }
                return SCMUILibraryResources.VALUE_UNKNOWN;
            }
        }

        [GlobalDisplayNameAttribute("ITEM_ID_PROPERTY")]
        public String ItemID
        {
            get
            {
                // The item id is returned exactly as held, without a fallback.
                return this.dto.ItemId;
            }
        }

        [GlobalDisplayNameAttribute("STATE_ID_PROPERTY")]
        public String StateID
        {
            get
            {
                // A null or empty state id is shown as the "no state" resource text instead of a
                // blank.
                if (!String.IsNullOrEmpty(this.dto.StateId))
                {
                    return this.dto.StateId;
                }
                return SCMUILibraryResources.NO_STATE;
            }
        }

        public override String ToString()
        {
            // Empty text for the collapsed row, the same as in SymlinkProperties.
            return String.Empty;
        }
    }
}
