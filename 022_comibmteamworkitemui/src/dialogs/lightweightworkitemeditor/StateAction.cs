/*
 * Holds an immutable description of one state action: id, display name, icon URL and action type.
 * All four are set once by the constructor and exposed only through read-only properties.
 */
namespace com.ibm.team.workitem.ui.dialogs.lightweightworkitemeditor {
    #region using
    
    using System;

    #endregion

    public class StateAction {
        #region members

        private readonly string id;
        private readonly string name;
        private readonly string iconUrl;
        private readonly StateActionType type;
        
        #endregion

        #region constructors

        public StateAction(string id, string name, string iconUrl, StateActionType type) {
            this.id = id;
            this.name = name;
            this.iconUrl = iconUrl;
            this.type = type;
        }

        #endregion

        #region properties

        public string Id {
            get { return this.id; }
        }

        public string Name {
            get { return this.name; }
        }

        public string IconUrl {
            get { return this.iconUrl; }
        }

        public StateActionType Type {
            get { return this.type; }
        }

        #endregion

    } // class
} // namespace
