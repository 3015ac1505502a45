namespace com.ibm.team.workitem.ui.wrappers {
    #region using

    using System.Linq;
    using com.ibm.team.process.common.wrapper;

    #endregion

    /// <summary>
    /// Adds a location URI to the base contributor record; all other fields are passed to the base
    /// constructor unchanged.
    /// </summary>
    public class WorkItemContributorWrapper : ContributorWrapper {
        #region members

        private readonly string locationUri;
        
        #endregion

        #region constructors

        ///<summary>
        ///Constructs a contributor wrapper.
        ///</summary>
        ///<param name="repoUrl">A string repo url, the url of the repository this user is from.</param>
        ///<param name="name">A string name, the user's name.</param>
        ///<param name="id">A string id, the user's id.</param>
        ///<param name="itemId">A string item id, the user's item id.</param>
        ///<param name="locationUri">A string location uri, the user's location uri.</param>
        ///<param name="email">A string email, the user's email.</param> 
        public WorkItemContributorWrapper(string repoUrl, string name, string id, string itemId, string locationUri, string email)
            : base(repoUrl, name, id, itemId, email) {
            // Stored as given, with no check, so LocationUri may be null.
            this.locationUri = locationUri;
        }

        #endregion

        #region properties

        public string LocationUri {
            get { return this.locationUri; }
        }
        
        #endregion

    }
}
