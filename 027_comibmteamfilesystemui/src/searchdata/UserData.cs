/*
 * Represents one entry in an owner combo. An entry is either a contributor, team area or project
 * area carrying an item ID, name and user ID, or a special entry (any user, current user, other
 * user, other team or project area) named from localized resources. The owner type selects the
 * icon path. Special entries are recognised only by IsSpecial plus a name comparison against the
 * same resource strings, and each static accessor returns a new instance.
 */
using System;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.repository.dtos;
using com.ibm.team.filesystem.common.@internal.rest;

namespace com.ibm.team.filesystem.ui.searchdata
{

    


	public class UserData : ComboData
    {

		private static string CURRENT_USER = FilesystemUIResources.CurrentUser;

		private static string ANY_USER = FilesystemUIResources.Any;

		private static string OTHER_USER = FilesystemUIResources.OtherUser;

		private static string OTHER_TEAM_PA = FilesystemUIResources.OtherTeamProjectArea;

		public String ItemID { get; private set; }

		public String Name { get; private set; }

        public String UserID { get; private set; }

        public bool IsSpecial { get; private set; }

        public OwnerType Type { get; private set; }


        public UserData(ContributorDTO user) :
            this(user.ItemId, user.Name, user.UserId, OwnerType.CONTRIBUTOR)
        {
        }

        /// <summary>
        /// Type is assigned before Icon because GetIcon reads Type. Swapping these lines would pick
        /// the icon from the enum's default value instead of the given type.
        /// </summary>
        public UserData(string ItemID, string Name, string UserID, OwnerType type) : base()
        {
            this.ItemID = ItemID;
            this.Name = Name;
            this.UserID = UserID;
            this.Type = type;
            this.Icon = GetIcon();
        }

        /// <summary>
        /// Contributors and any unlisted owner type get the user icon, while team and project areas
        /// get their own. Each path is prefixed with a parent-folder step.
        /// </summary>
        private string GetIcon()
       {
            switch (Type)
            {
                case OwnerType.CONTRIBUTOR:
                    return "..\\" + Icons.USER;
                case OwnerType.TEAM_AREA:
                    return "..\\" + Icons.TEAM_AREA;
                case OwnerType.PROJECT_AREA:
                    return "..\\" + Icons.PROJECT_AREA;
                default:
                    return "..\\" + Icons.USER;
           }
        }
        /// <summary>
        /// Chains to the public constructor with empty item and user IDs, then sets IsSpecial,
        /// which all the Is... checks require.
        /// </summary>
        private UserData(String name, OwnerType type) :
            this(String.Empty, name, String.Empty, type)
        {
            IsSpecial = true;
        }

        /// <summary>
        /// Each access returns a new instance, so test for it with IsAnyUser rather than by
        /// reference.
        /// </summary>
        public static UserData AnyUser
        {
            get
            {
                return new UserData(ANY_USER, OwnerType.CONTRIBUTOR);
            }
        }

        public bool IsAnyUser
        {
            get
            {
                return IsSpecial && Name.Equals(ANY_USER);
            }
        }

        public bool IsCurrentUser
        {
            get
            {
                return IsSpecial && Name.Equals(CURRENT_USER);
            }
        }

        public bool IsTeamPaArea
        {
            get
            {
                return IsSpecial && Name.Equals(OTHER_TEAM_PA);
            }
        }

		public static UserData CurrentUserNode
		{
			get
			{
				return new UserData(CURRENT_USER, OwnerType.CONTRIBUTOR);
			}
		}

		public static UserData OtherUserNode
		{
			get
			{
				return new UserData(OTHER_USER, OwnerType.CONTRIBUTOR);
			}
		}

        /// <summary>
        /// Unlike the other special entries, this one is typed TEAM_AREA, so it shows the team area
        /// icon.
        /// </summary>
        public static UserData OtherTeamPaArea
		{
			get
			{
				return new UserData(OTHER_TEAM_PA, OwnerType.TEAM_AREA);
			}
		}

		public bool IsOtherUser
		{
			get
			{
				return IsSpecial && Name.Equals(OTHER_USER);
			}
		}

		/// <summary>
		/// Unlike ComponentData, no owner is appended here. Only the name is passed through
		/// LabelUtil.PreserveAcceleratorCharacter.
		/// </summary>
		public String  DisplayName
		{
			get
			{
                return LabelUtil.PreserveAcceleratorCharacter(Name);
			}
		}

    }   // class UserData
}
