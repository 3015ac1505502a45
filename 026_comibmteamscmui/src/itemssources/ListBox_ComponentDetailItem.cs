/*
 * Holds one component row for a list box: a display name, a base icon, an optional owner overlay
 * and the component's id. It raises PropertyChanged when the name, icon or overlay changes, so
 * bound controls refresh. The constructors chain through the parameterless one, so every item
 * starts with the plain component icon before any overlay or icon change. Items built from a
 * ComponentWorkingCopy take their id from the handle and choose overlays through SetOwnerOverlays.
 * That method reads the handle's owner and visibility and, for contributor-owned components, the
 * repository's currently logged-in contributor.
 */
using System;
using System.ComponentModel;
using com.ibm.team.repository.client;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.itemssources
{
    public class ListBox_ComponentDetailItem : INotifyPropertyChanged
    {
        #region Static Members

        /// <summary>
        /// Image URIs are resolved once, when the type is first used, and are shared by every item.
        /// </summary>
        private static Uri componentIcon       = SCMImageCollection.GetImageUri(@"compont_unld_obj.gif");
        private static Uri userOverlay         = SCMImageCollection.GetImageUri(@"mycompnt_ovr.gif");
        private static Uri anotherUserOverlay  = SCMImageCollection.GetImageUri(@"personal_comp_ovr.gif");
        private static Uri projectAreaOverlay  = SCMImageCollection.GetImageUri(@"projcompnt_ovr.gif");
        private static Uri teamAreaOwnedIcon   = SCMImageCollection.GetImageUri(@"teamcompnt_unld_obj.gif");

        #endregion

        #region Members

        private string name;
        private Uri icon;
        private ComponentWorkingCopy handle;
        private Uri overlay1;
        /// <summary>
        /// Kept protected so subclasses can raise notifications through OnPropertyChanged; the
        /// explicit interface event below only forwards subscriptions to it.
        /// </summary>
        protected event PropertyChangedEventHandler PropertyChanged;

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

        #endregion

        #region Constructors

        public ListBox_ComponentDetailItem()
        {
            Icon = ListBox_ComponentDetailItem.componentIcon;
        }

        public ListBox_ComponentDetailItem(string name) : this()
        {
            Name = name;
        }

        public ListBox_ComponentDetailItem(string name, string id) : this(name)
        {
            ComponentId = id;
        }

        /// <summary>
        /// When contributorOwned is false the overlay stays null and only the base icon shows; mine
        /// chooses between the two personal overlays.
        /// </summary>
        public ListBox_ComponentDetailItem(string name, string id, bool contributorOwned, bool mine) : this(name)
        {
            ComponentId = id;

            if (contributorOwned)
            {
                if (mine)
                {
                    Overlay1 = ListBox_ComponentDetailItem.userOverlay;
                }
                else
                {
                    Overlay1 = ListBox_ComponentDetailItem.anotherUserOverlay;
                }
            }
        }

        /// <summary>
        /// handle must not be null: its DisplayName is read before the body runs, and the Handle
        /// setter reads its ItemId.
        /// </summary>
        public ListBox_ComponentDetailItem(ComponentWorkingCopy handle) : this(handle.DisplayName)
        {
            Handle = handle;
            SetOwnerOverlays();
        }

        /// <summary>
        /// Works like the handle constructor, but shows longDisplayName instead of the handle's own
        /// display name.
        /// </summary>
        public ListBox_ComponentDetailItem(ComponentWorkingCopy handle, string longDisplayName) : this(longDisplayName)
        {
            Handle = handle;
            SetOwnerOverlays();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Needs Handle to be set. A contributor-owned component gets the user overlay, which is
        /// replaced by the other-user overlay when the logged-in contributor for the handle's
        /// repository has an ItemId different from the owner's. Otherwise, project-area visibility
        /// sets the project overlay and team-area private visibility swaps the base icon instead of
        /// setting an overlay. Any other visibility leaves both unchanged.
        /// </summary>
        public void SetOwnerOverlays()
        {
            if (null != Handle.Owner && Handle.Owner.ContributorOwned)
            {
                Overlay1 = ListBox_ComponentDetailItem.userOverlay;

                // This repository-client lookup runs each time the method is called, and only for
                // contributor-owned components.
                if (!TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(Handle.Repository).ItemId.Equals(Handle.Owner.OwnerId))
                {
                    Overlay1 = ListBox_ComponentDetailItem.anotherUserOverlay;
                }
            }
            else
            {
                if ((null != Handle.Visibility) && Handle.Visibility.Equals(VisibilityData.PROCESS_AREA_OWNED_PROJECT_SCOPE))
                {
                    Overlay1 = ListBox_ComponentDetailItem.projectAreaOverlay;
                }
                else if ((null != Handle.Visibility) && Handle.Visibility.Equals(VisibilityData.TEAM_AREA_OWNED_PRIVATE_SCOPE))
                {
                    Icon = teamAreaOwnedIcon;
                }
            }
        }

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        public Uri Icon
        {
            get
            {
                return this.icon;
            }
            private set
            {
                this.icon = value;
                OnPropertyChanged("Icon");
            }
        }

        public Uri Overlay1
        {
            get
            {
                return this.overlay1;
            }
            set
            {
                this.overlay1 = value;
                OnPropertyChanged("Overlay1");
            }
        }

        public ComponentWorkingCopy Handle
        {
            get
            {
                return this.handle;
            }
            set
            {
                // Also overwrites ComponentId with the handle's ItemId; neither Handle nor
                // ComponentId raises PropertyChanged.
                this.handle = value;
                this.ComponentId = this.handle.ItemId;
            }
        }

        public string ComponentId { get; private set; }

        #endregion

        #region ListBoxItemOperation

        public void Rename(string newName)
        {
            Name = newName;
        }

        #endregion

        #region Property Change Notification

        protected void OnPropertyChanged(string propertyName)
        {
            // Checking for subscribers avoids a NullReferenceException when nothing is bound.
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
