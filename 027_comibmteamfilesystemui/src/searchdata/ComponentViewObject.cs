/*
 * Search result entry for a component. It holds the DTO, the repository URL and an icon path
 * chosen from the owner type. It reports a fixed "Component" object type and "Normal" font style,
 * and callers set Name and Owner.
 */
using com.ibm.team.foundation.search.data;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.ui.searchdata
{
    class ComponentViewObject : ISearchResultObject
    {
        private Value dto;
        private readonly string repoURL;
        private readonly string icon;

        public ComponentViewObject(Value dto, string repoUrl, OwnerType ownerType)
        {
            this.dto = dto;
            this.repoURL = repoUrl;
            this.icon = GetIcon(ownerType);
        }

        /// <summary>
        /// Prefixes the Icons constant with "..\\" for the three known owner types. Any other owner
        /// type yields a null icon.
        /// </summary>
        private static string GetIcon(OwnerType ownerType)
        {
            switch (ownerType)
            {
                case OwnerType.PROJECT_AREA:
                    return "..\\" + Icons.PROJECT_AREA;
                case OwnerType.TEAM_AREA:
                    return "..\\" + Icons.TEAM_AREA;
                case OwnerType.CONTRIBUTOR:
                    return "..\\" + Icons.USER;
                default:
                    return null;
            }
        }

        #region ISearchResultObject Members

        /// <summary>
        /// The DTO can be replaced after construction, but the icon stays whatever the
        /// constructor's owner type chose.
        /// </summary>
        public Value DTO
        {
            get
            {
                return dto;
            }
            set
            {
                dto = value;
            }
        }

        public string RepositoryURL
        {
            get
            {
                return repoURL;
            }
        }

        public string ObjectType
        {
            get
            {
                return "Component";
            }
        }

        public string Name { get; set; }

        public string Owner { get; set; }

        public string FontStyle { get { return "Normal"; } }
        #endregion

        public string Icon
        {
            get
            {
                return icon;
            }
        }
    }
}
