using System;

namespace com.ibm.team.foundation.ui.filters
{
    /// <summary>
    /// A filter that the user can turn on and off in a view: its id, name and image, the group
    /// it belongs to, whether it is on by default and where it sorts among its group. Display
    /// and scope filters pick what is shown; hide and search filters take items away.
    /// </summary>
    public class ItemViewerFilter : IFilter
    {
        public const int GROUP_DISPLAY = 0;
        public const int GROUP_SCOPE = 1;
        public const int GROUP_HIDE = 2;
        public const int GROUP_SEARCH = 3;

        private readonly IFilter filter;

        public ItemViewerFilter(IFilter filter, string id, string name, int group, bool isEnabledByDefault, Uri imageUri)
            : this(filter, id, name, group, isEnabledByDefault, 0, imageUri)
        {
        }

        public ItemViewerFilter(IFilter filter, string id, string name, int group, bool isEnabledByDefault, int sortOrder, Uri imageUri)
        {
            this.filter = filter;
            Id = id;
            Name = name;
            Group = group;
            IsEnabledByDefault = isEnabledByDefault;
            SortOrder = sortOrder;
            ImageUri = imageUri;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public int Group { get; private set; }

        public bool IsEnabledByDefault { get; private set; }

        public int SortOrder { get; private set; }

        public Uri ImageUri { get; private set; }

        public bool IsExclusionFilter
        {
            get { return Group == GROUP_HIDE || Group == GROUP_SEARCH; }
        }

        public bool Include(object item)
        {
            return filter.Include(item);
        }

        public bool Exclude(object item)
        {
            return filter.Exclude(item);
        }
    }
}
