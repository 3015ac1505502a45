/*
 * Holds one change set row for a search result list, bundling the result DTO, repository URL and
 * change set ID with fields used for display. Comment and Icon raise PropertyChanged when set, so
 * a bound view redraws them when a refresh replaces the DTO. DTO and the auto-properties change
 * without any notification. The icon path is chosen from three images by IconType.
 */
using System;
using System.ComponentModel;
using com.ibm.team.foundation.search.data;
using com.ibm.team.repository.dtos;

namespace com.ibm.team.filesystem.ui.searchdata
{
	public class ChangesetViewObject : ISearchResultObject, INotifyPropertyChanged
	{
        public enum IconType 
        {
            NONE,
            ONE,
            MANY
        };

		public ChangesetViewObject(Value dto, String repoURL, String changeSetID, IconType type)
		{
			this.dto = dto;
			this.repoURL = repoURL;
			this.changeSetID = changeSetID;
            SetIcon(type);
		}
        /// <summary>
        /// Maps the kind to an image path: ONE and MANY get the plus variants, and NONE or any
        /// other value gets the plain change set image. Setting Icon raises PropertyChanged, so
        /// calling this after construction updates a bound row.
        /// </summary>
        public void SetIcon(IconType type)
        {
            switch (type)
            {
                case IconType.ONE:
                    this.Icon = "..\\images\\chng-plus_obj.gif";
                    break;
                case IconType.MANY:
                    this.Icon = "..\\images\\chng-plus-many_obj.gif";
                    break;
                default:
                    this.Icon = "..\\images\\change_obj.gif";
                    break;
            }
        }
		public string FontStyle
		{
			get { return "Normal";}
		}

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
			get { return repoURL; }
		}

		public string ObjectType
		{
			get { return "ChangeSet"; }
		}

		public string ChangeSetID
		{
			get { return changeSetID; }
		}
		public long LastChangeDate
		{
			get;
			set;
		}
		public String Component
		{
			get;
			set;
		}
		public String Creator
		{
			get;
			set;
		}
		public String Comment
		{
			get { return comment; }

			set
			{
				comment = value;
				OnPropertyChanged("Comment");
			}
		}

        public String Icon
		{
			get { return icon; }

			set
			{
				this.icon = value;
				OnPropertyChanged("Icon");

			}
		}


		protected event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The explicit implementation forwards subscriptions to the protected event. Binding code
		/// that sees the object only as INotifyPropertyChanged therefore gets the notifications
		/// that OnPropertyChanged raises.
		/// </summary>
		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				PropertyChanged += value;
			}
			remove
			{
				PropertyChanged -= value;
			}
		}

		protected void OnPropertyChanged(String propertyName)
		{
			// With no subscribers the event is null and invoking it would throw, so the check
			// skips raising it.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private Value dto;
		private String repoURL;

		private String changeSetID;
        private String icon;
        private String comment;
	}
}
