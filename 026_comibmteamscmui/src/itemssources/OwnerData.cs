/*
 * Describes an owner choice for the combo boxes: a contributor, team area or project area with
 * item id, name and user id. It also carries an icon file name picked from its type. Besides real
 * owners, static properties create special entries with empty ids and IsSpecial set. The Is...
 * properties recognise those entries by comparing Name with resource strings read into static
 * fields. Because IsSpecial is also required, a real owner whose name matches one of those strings
 * is never treated as special.
 */
using System;

using com.ibm.team.scm.ui.resources;
using com.ibm.team.process.common;
using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.filesystem.ui.searchdata;


namespace com.ibm.team.scm.ui.itemssources
{
    /// <summary>
    /// Class holds data for an item in the combobox, such as an icon and a name
    /// </summary>

    public class OwnerData
    {

        //display names for special items
        private static String CURRENT_USER = SCMUILibraryResources.CurrentUser;
        /// <summary>
        /// These static fields hold the resource strings that the special entries use as names and
        /// that the Is... checks compare against.
        /// </summary>
        private static String ANY_USER = SCMUILibraryResources.Any;
        private static String OTHER_USER = SCMUILibraryResources.OtherUser;
        private static String OTHER_TEAM_PA = SCMUILibraryResources.OtherTeamProjectArea;

        public string Icon { get; set; }

        /// <summary>
        /// Derived from Name on each read through the label utility, which handles accelerator
        /// characters.
        /// </summary>
        public string DisplayName
        {
            get 
            {
                return LabelUtil.PreserveAcceleratorCharacter(Name);
            }
        }

        /// <summary>Gets the item id.</summary>
        public string ItemID { get; private set; }

        /// <summary>Gets the name.</summary>
        public string Name { get; private set; }
        /// <summary>Gets the user id.</summary>
        public string UserID { get; private set; }

        	/// <summary>
        	/// Gets a value indicating whether is special.
        	/// </summary>
        	public bool IsSpecial { get; private set; }

        	/// <summary>
        	/// Gets the owner type.
        	/// </summary>
            public OwnerType Type { get; private set; }

            /// <summary>
            /// Builds a real contributor entry from a working copy; IsSpecial stays false.
            /// </summary>
            public OwnerData(ContributorWorkingCopy user)
                : this(user.ItemId, user.Name, user.UserId, OwnerType.CONTRIBUTOR)
            {
            }

            /// <summary>
            /// Type must be assigned before the icon is computed, because GetIcon switches on it.
            /// </summary>
            public OwnerData(string ItemID, string Name, string UserID, OwnerType type)
            {
                this.ItemID = ItemID;
                this.Name = Name;
                this.UserID = UserID;
                this.Type = type;

                this.Icon = GetIcon();
            }

            //display style depends on type
            private string GetIcon()
            {
                // Any type not listed falls back to the user icon, the same as CONTRIBUTOR.
                switch (Type)
                {
                    case OwnerType.CONTRIBUTOR:
                        return SCMImageCollection.USER;
                    case OwnerType.TEAM_AREA:
                        return "teamarea_obj.gif";
                    case OwnerType.PROJECT_AREA:
                        return "projectarea_obj.gif";
                    default:
                        return SCMImageCollection.USER;
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="OwnerData"/> class.
            /// </summary>
            /// <param name="name">Display name.</param>
            private OwnerData(string name, OwnerType type)
                : this(string.Empty, name, string.Empty, type)
            {
                // The only place IsSpecial becomes true. The constructor is private, so only the
                // static properties below create special entries.
                this.IsSpecial = true;
            }

            /// <summary>
            /// Each read returns a new instance, so special entries must be recognised with the
            /// Is... properties rather than by reference.
            /// </summary>
            public static OwnerData AnyUser
            {
                get
                {
                    return new OwnerData(ANY_USER, OwnerType.CONTRIBUTOR);
                }
            }

            public bool IsAnyUser
            {
                get
                {
                    // A real contributor named like the resource string fails the IsSpecial test
                    // and is not treated as "any user".
                    return this.IsSpecial && this.Name.Equals(ANY_USER);
                }
            }

            public bool IsCurrentUser
            {
                get
                {
                    return this.IsSpecial && this.Name.Equals(CURRENT_USER);
                }
            }

            public bool IsTeamPaArea
            {
                get
                {
                    return this.IsSpecial && this.Name.Equals(OTHER_TEAM_PA);
                }
            }

            public static OwnerData CurrentUserNode
            {
                get
                {
                    return new OwnerData(CURRENT_USER, OwnerType.CONTRIBUTOR);
                }
            }

            public static OwnerData OtherUserNode
            {
                get
                {
                    return new OwnerData(OTHER_USER, OwnerType.CONTRIBUTOR);
                }
            }

            /// <summary>
            /// Created with type TEAM_AREA, so this entry gets the team area icon.
            /// </summary>
            public static OwnerData OtherTeamPaArea
            {
                get
                {
                    return new OwnerData(OTHER_TEAM_PA, OwnerType.TEAM_AREA);
                }
            }

            public bool IsOtherUser
            {
                get
                {
                    return this.IsSpecial && this.Name.Equals(OTHER_USER);
                }
            }
        }
}
