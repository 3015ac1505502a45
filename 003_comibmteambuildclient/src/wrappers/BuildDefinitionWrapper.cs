/*
 * Represents one build definition from a given repository as a Wrapper, keeping its ids, owning
 * project area, last status, properties and whether it has source control configuration. The
 * repository URL is checked and fixed at construction, while Id, ItemId and OwningProjectArea can
 * be set only from inside the class. GetStatusInEnum turns status text into the enum, and
 * GetWrapperData packs the identifying fields into a WrapperData under this type's TYPEID.
 */
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.build.common.model;
using System;

namespace com.ibm.team.build.client.wrappers
{
    /// <summary>
    /// Wrapper for build definitions
    /// </summary>
    public class BuildDefinitionWrapper : Wrapper
    {
        public const string TYPEID = "builddefintion";
        private readonly String repositoryURL;

        public BuildDefinitionWrapper(String repositoryURL, String id, String itemId, String owningProjectArea)
            : base()
        {
            Wrapper.AssertNotNullOrEmpty("Repository URL should not be null or empty", repositoryURL);
            this.repositoryURL = repositoryURL;
            this.Id = id;
            this.ItemId = itemId;
            this.OwningProjectArea = owningProjectArea;
            // Definitions can be marked as favourites, unlike engines, whose wrapper sets this to
            // false.
            this.SupportsFavorites = true;
        }

        public String Id
        {
            get;
            private set;
        }

        public String ItemId // build derfinition item id.
        {
            get;
            private set;
        }

        /// <summary>  
        /// Id Owning Project area of the  
        /// Build definition 
        /// </summary>  
        public String OwningProjectArea
        {
            get;
            private set;
        }

        public BuildDefinitionStatus LastStatus { get; set; }

        /// <summary>
        /// Compares case-insensitively via ToLower, so "Warning" gives WARNING; null, empty, padded
        /// text such as " ok " or any other word gives INVALID.
        /// </summary>
        public static BuildDefinitionStatus GetStatusInEnum(String status)
        {
            if (String.IsNullOrEmpty(status))
            {
                return BuildDefinitionStatus.INVALID;
            }
            if (status.ToLower().Equals("ok"))
            {
                return BuildDefinitionStatus.OK;
            }
            else if (status.ToLower().Equals("error"))
            {
                return BuildDefinitionStatus.ERROR;
            }
            else if (status.ToLower().Equals("warning"))
            {
                return BuildDefinitionStatus.WARNING;
            }
            return BuildDefinitionStatus.INVALID;
        }

        public BuildProperty[] Properties { get; set; }

        public bool HasScmConfiguration { get; set; }


        public override string RepositoryURL
        {
            get { return this.repositoryURL; }
        }



        public override WrapperData GetWrapperData()
        {
            // The definition's Id goes into Name, and TYPEID lets readers of WrapperData tell
            // definitions from other wrapped items.
            WrapperData wrapperData = new WrapperData
            {
                RepoURL = RepositoryURL,
                Name = this.Id,
                TypeId = TYPEID,
                OwiningPA = this.OwningProjectArea,
                ItemId = this.ItemId
            };
            return wrapperData;
        }
    }
}
