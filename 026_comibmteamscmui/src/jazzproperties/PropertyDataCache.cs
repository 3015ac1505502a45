using System;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.scm.ui.extender;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.jazzproperties
{
    /// <summary>
    /// How the edits of a properties page reach the resource: IN_PLACE keeps them in the cache
    /// until Apply; IMMEDIATE sends each edit as it is made.
    /// </summary>
    public enum PROPERTIES_EDIT_MODE
    {
        IN_PLACE,
        IMMEDIATE
    }

    /// <summary>
    /// The kinds of a symbolic link, by the names the file system gives them.
    /// </summary>
    public enum SymlinkType
    {
        File,
        Directory
    }

    /// <summary>
    /// The properties of one resource as the extenders show them, with the edits made to them.
    /// </summary>
    public interface IPropertyDataCache
    {
        ResourcePropertyData ResourceProps { get; }

        SymlinkPropertyData SymlinkProps { get; }

        /// <summary>
        /// The resource changed: the next read fetches its properties again.
        /// </summary>
        void MarkDirty();

        void SetUserProperties(PropertyDictionary properties);

        void SetMimeType(String mimeType);

        void SetLineDelimiter(LineDelimiterType delimiter);

        void SetType(String symlinkType);

        void ApplyChanges();

        void ClearChanges();
    }

    public static class PropertyDataCacheFactory
    {
        /// <summary>
        /// A cache of the resource's properties, starting from data already fetched (null when
        /// the fetch failed: the first read tries again).
        /// </summary>
        public static IPropertyDataCache GetPropertyDataCache(String resourcePath, ResourcePropertyData data, bool computeFully, PROPERTIES_EDIT_MODE mode)
        {
            return new PropertyDataCache(resourcePath, data, computeFully, mode);
        }
    }

    internal class PropertyDataCache : IPropertyDataCache
    {
        private readonly String resourcePath;
        private readonly bool computeFully;
        private readonly PROPERTIES_EDIT_MODE mode;
        private ResourcePropertyData data;
        private bool dirty;
        private ParmsResourcePropertyChange change;

        public PropertyDataCache(String resourcePath, ResourcePropertyData data, bool computeFully, PROPERTIES_EDIT_MODE mode)
        {
            this.resourcePath = resourcePath;
            this.data = data;
            this.computeFully = computeFully;
            this.mode = mode;
            this.dirty = data == null;
        }

        public ResourcePropertyData ResourceProps
        {
            get
            {
                if (dirty)
                {
                    bool isException;
                    ResourcePropertyData fresh = PropertiesGetSetter.GetPropertiesWithProgress(resourcePath, computeFully, out isException);
                    if (fresh != null)
                    {
                        data = fresh;
                        dirty = false;
                    }
                }
                // Nothing known of the resource: the empty data, so every property reads as unset.
                return data ?? (data = ResourcePropertyData.GetResourceProperties(null, null, computeFully, null));
            }
        }

        public SymlinkPropertyData SymlinkProps
        {
            get { return ResourceProps.SymlinkProperties ?? new SymlinkPropertyData(null); }
        }

        public void MarkDirty()
        {
            dirty = true;
        }

        public void SetUserProperties(PropertyDictionary properties)
        {
            ParmsProperty[] replacement = new ParmsProperty[properties == null ? 0 : properties.Count];
            int index = 0;
            if (properties != null)
            {
                foreach (var entry in properties)
                {
                    replacement[index++] = new ParmsProperty { propertyName = entry.Key, propertyValue = entry.Value };
                }
            }
            Change().replacementProperties = replacement;
            Edited();
        }

        public void SetMimeType(String mimeType)
        {
            Change().mimeType = mimeType;
            Edited();
        }

        public void SetLineDelimiter(LineDelimiterType delimiter)
        {
            // Sent lowercased, as the file system names the delimiters ("crlf").
            Change().lineDelimiter = delimiter.ToString().ToLower();
            Edited();
        }

        public void SetType(String symlinkType)
        {
            Change().symlinkType = symlinkType.ToLower();
            Edited();
        }

        /// <summary>
        /// Sends the edits made since the last apply, then reads the properties again.
        /// </summary>
        public void ApplyChanges()
        {
            if (change == null)
            {
                return;
            }
            ParmsResourcePropertyChange pending = change;
            change = null;
            PropertiesGetSetter.SetPropertiesWithProgress(ResourceProps.SandboxPath, resourcePath, pending, SCMUILibraryResources.PROPERTIES_PROGRESS);
            MarkDirty();
        }

        public void ClearChanges()
        {
            change = null;
        }

        private ParmsResourcePropertyChange Change()
        {
            return change ?? (change = new ParmsResourcePropertyChange());
        }

        private void Edited()
        {
            if (mode == PROPERTIES_EDIT_MODE.IMMEDIATE)
            {
                ApplyChanges();
            }
        }
    }
}
