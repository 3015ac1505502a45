/*
 * Holds one workspace or stream row for search results, including its DTO, the repository URL and
 * icon paths. The item icon is picked from isStream once, and the owner icon from the owner type
 * once, both in the constructor. Setting IsStream later does not change Icon. Name and Owner are
 * not set by the constructor, so the caller must assign them.
 */
using System;
using com.ibm.team.foundation.common;
using com.ibm.team.foundation.search.data;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.ui.searchdata
{
    class WorksapceStreamViewObject : ISearchResultObject
    {
        private Value dto;
        private readonly String repoURL;
        private bool isStream;
        private readonly String icon;
        private readonly String ownerIcon;

        public WorksapceStreamViewObject(Value dto, String repoURL, bool isStream, OwnerType owner)
        {
            this.dto = dto;
            this.repoURL = repoURL;
            this.isStream = isStream;
            // Uses the same "..\\" relative prefix as the owner icon paths from GetIcon.
            icon = isStream ? "..\\images\\stream_obj.gif" : "..\\images\\workspace_obj.gif";
            ownerIcon = GetIcon(owner);
        }

        /// <summary>
        /// Adds "..\\" to the shared icon paths; an owner type not listed in the switch yields
        /// null, so there is no owner icon.
        /// </summary>
        private string GetIcon(OwnerType owner)
        {
            switch (owner)
            {
                case OwnerType.PROJECT_AREA:
                    return "..\\" + Icons.PROJECT_AREA;
                case OwnerType.TEAM_AREA:
                    return "..\\" + Icons.TEAM_AREA;
                case OwnerType.CONTRIBUTOR:
                    return "..\\" + Icons.USER;
            }
            return null;
        }

        public String FontStyle
        {
            get
            {
                return "Normal";
            }
        }

        public Value DTO
        {
            get { return dto; }
            set { dto = value; }
        }

        public bool IsStream
        {
            get { return isStream; }
            set { isStream = value; }
        }

        public String RepositoryURL
        {
            get { return repoURL; }
        }

        public String ObjectType
        {
            // A constant type tag that is the same for workspaces and streams.
            get { return "WorksapceOrStream"; }
        }

        public String Name { get; set; }
        public String Owner { get; set; }
        public String Icon 
        {
            get { return icon; }
        }

        public String OwnerIcon
        {
            get { return ownerIcon; }
        }
    }
}
