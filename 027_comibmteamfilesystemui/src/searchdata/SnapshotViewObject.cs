/*
 * Holds one snapshot search result for display: the snapshot's data transfer object, the workspace
 * wrapper it belongs to and the repository URL, plus fixed values for font style and object type.
 */
namespace com.ibm.team.filesystem.ui.searchdata
{
	using com.ibm.team.scm.common.wrappers;
    using com.ibm.team.repository.dtos;
    using com.ibm.team.foundation.search.data;

    internal class SnapshotViewObject: ISearchResultObject
	{
        private Value dto;

        /// <summary>
        /// Set only by the constructor; unlike DTO and ParentDTO, it has no setter.
        /// </summary>
        private string repoURL;

		private WorkspaceWrapper parentDTO;

        #region public methods        
        /// <summary>
        /// Contructor.
        /// </summary>
        /// <param name="dto">Jazz SCM data transfer object representing an snapshot metadata.</param>
        /// <param name="parentDTO">Jazz SCM data transfer object containing snapshot data.</param>
        public SnapshotViewObject(Value dto, WorkspaceWrapper parentDTO, string repoURL)
        {
            this.dto = dto;
            this.repoURL = repoURL;
            this.parentDTO = parentDTO;
        }

        #endregion

        public string FontStyle
        {
            get
            {
                // Every instance returns this same style, and the same object type string below.
                return "Normal";
            }
        }

        public Value DTO
        {
            get
            {
                return this.dto;
            }

            set
            {
                this.dto = value;
            }
        }

        public WorkspaceWrapper ParentDTO
        {
            get { return this.parentDTO; }
            set { this.parentDTO = value; }
        }

        public string RepositoryURL
        {
            get { return this.repoURL; }
        }

		/// <see cref="ISearchResultObject.ObjectType"/>
		public string ObjectType
		{
			get
			{
				return "Snapshot";
			}
		}

        /// <summary>
        /// The constructor does not set Name or DateCreated, so they keep their defaults, null and
        /// 0, until a caller assigns them.
        /// </summary>
        public string Name {get; set;}
        public long DateCreated {get; set;}
	}
}
