/*
 * Represents one build engine from a given repository as a Wrapper, holding its id, item id,
 * owning project area and current status. Only the repository URL is required and fixed at
 * construction; the other values are set afterwards, and GetWrapperData copies them into a
 * WrapperData tagged with this type's TYPEID.
 */
using com.ibm.team.foundation.core.wrappers;
using System;

namespace com.ibm.team.build.client.wrappers
{
    /// <summary>
    /// Wrapper for build engines
    /// </summary>
    public class BuildEngineWrapper : Wrapper
    {
        public const string TYPEID = "buildengine";
        private readonly String repositoryURL;

        public BuildEngineWrapper(String repositoryURL)
            : base()
        {
            Wrapper.AssertNotNullOrEmpty("Repository URL should not be null or empty", repositoryURL);
            this.repositoryURL = repositoryURL;
            // New engines start as IDLE until a caller sets a reported status, and favourites are
            // not offered for engines.
            this.EngineStatus = BuildEngineStatusType.IDLE;
            this.SupportsFavorites = false;
        }

        public String Id { get; set; }

        public String OwningProjectArea { get; set; } // Owning PA of the engine.

        public String ItemId { get; set; }

        // Values would be on the lines of (Inactive, Warning, Idle, Busy)
        public BuildEngineStatusType EngineStatus;

        public override string RepositoryURL
        {
            get { return this.repositoryURL; }
        }

        public override WrapperData GetWrapperData()
        {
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
