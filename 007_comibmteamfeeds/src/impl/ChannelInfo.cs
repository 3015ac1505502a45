/*
 * Holds the identifiers that place a feed channel: repository id and name, project area id, team
 * area id and a Level. Each string getter turns a stored null into an empty string, so callers can
 * compare or concatenate without null checks. Setters store values unchanged, including null.
 */
using System;
using com.ibm.team.feeds.model;

namespace com.ibm.team.feeds.impl
{
    public class ChannelInfo
    {
        private string repositoryId;
        private string repositoryName;
        private string projectAreaId;
        private string teamAreaId;
        /// <summary>
        /// Not null-guarded like the strings; until set, it holds the default value of its type.
        /// </summary>
        private Level level;

        #region Getters/Setters
        public String RepositoryId
        {
            get
            {
                return repositoryId == null ? string.Empty : repositoryId;
            }

            set
            {
                repositoryId = value;
            }
        }

        public String RepositoryName
        {
            get
            {
                return repositoryName == null ? string.Empty : repositoryName;
            }

            set
            {
                repositoryName = value;
            }
        }

        public String ProjectAreaId
        {
            get
            {
                return projectAreaId == null ? string.Empty : projectAreaId;
            }

            set
            {
                projectAreaId = value;
            }
        }

        public String TeamAreaId
        {
            get
            {
                return teamAreaId == null ? string.Empty : teamAreaId;
            }

            set
            {
                teamAreaId = value;
            }
        }

        public Level Level
        {
            get
            {
                return level;
            }

            set
            {
                level = value;
            }
        }
        #endregion
    }
}
