/*
 * Tree node for team artifacts that carries a type, a tooltip, an overlay icon, font settings and
 * five repository-state flags. Every property except Type raises a change notification through the
 * base class's OnPropertyChanged, so bound views refresh when a value changes.
 * UpdateRepositoryState rewrites all five flags in one call and then picks the icon, overlay and
 * tooltip from them.
 */
using System;
using com.ibm.team.foundation.ui;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Threading;

namespace com.ibm.team.process.ui.internalimpl
{
    /// <summary>
    /// TeamArtifact Tree item.
    /// </summary>
    public class TATreeItem : TreeItem, IRecalculableChildrenTATreeItem
    {
        /// <summary>
        /// Type is set in every constructor; unlike the other properties, its setter raises no
        /// change notification.
        /// </summary>
        private TATreeItemType type;
        private Uri overlay1;
        private string tooltip;

        // repo state
        private bool repoLoggingIn = false;
        /// <summary>
        /// The flags are independent booleans; nothing in this class stops more than one of them
        /// from being true at once.
        /// </summary>
        private bool repoLoggedIn = false;
        private bool repoLoginError = false;
        private bool repoLoggedOut = false;
        private bool repoLoginCancel = false;

        private FontWeight fontWeight;
        private FontStyle fontStyle;
        
        #region Contructors
        /// <summary>
        /// Shorthand with no handle; the icon comes from TATreeItemUtil.GetIconUri for the given
        /// type.
        /// </summary>
        public TATreeItem(string name, TATreeItemType type, TreeItem parent)
            : this(name, type, parent, null)
        {

        }

        public TATreeItem(string strname, TATreeItemType taTreeItemType, TreeItem parent, object ohandle)
            : base(strname, TATreeItemUtil.GetIconUri(taTreeItemType), parent, ohandle)
        {
            this.Type = taTreeItemType;
        }

        /// <summary>
        /// Takes an explicit icon instead of the type's default icon.
        /// </summary>
        public TATreeItem(string strname, TATreeItemType taTreeItemType, Uri icon, TreeItem parent, object ohandle)
            : base(strname, icon, parent, ohandle)
        {
            this.Type = taTreeItemType;
        }

        /// <summary>
        /// Same as the explicit-icon constructor, except that b sets RepoLoggedIn, which raises its
        /// change notification.
        /// </summary>
        public TATreeItem(string strname, TATreeItemType taTreeItemType, Uri icon, TreeItem parent, object ohandle, bool b)
            : base(strname, icon, parent, ohandle)
        {
            this.Type = taTreeItemType;
            this.RepoLoggedIn = b;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Property 'Type'.
        /// </summary>
        public TATreeItemType Type
        {
            get { return type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Text shown when the pointer rests on the item, such as the repository's state.
        /// </summary>
        public string Tooltip
        {
            get { return tooltip; }
            set { this.tooltip = value; OnPropertyChanged("Tooltip"); }
        }

        /// <summary>
        /// Overlay icon indicating item state 
        /// </summary>
        public Uri Overlay1
        {
            get { return overlay1; }
            set { this.overlay1 = value; OnPropertyChanged("Overlay1"); }
        }

        public bool RepoLoggingIn
        {
            get { return repoLoggingIn; }
            set { this.repoLoggingIn = value; OnPropertyChanged("RepoLoggingIn"); }
        }

        public bool RepoLoggedIn
        {
            get { return repoLoggedIn; }
            set { this.repoLoggedIn = value; OnPropertyChanged("RepoLoggedIn"); }
        }

        public bool RepoLoginError
        {
            get { return repoLoginError; }
            set { this.repoLoginError = value; OnPropertyChanged("RepoLoginError"); }
        }

        public bool RepoLoggedOut
        {
            get { return repoLoggedOut; }
            set { this.repoLoggedOut = value; OnPropertyChanged("RepoLoggedOut"); }
        }

        public bool RepoLoginCancel
        {
            get { return repoLoginCancel; }
            set { this.repoLoginCancel = value; OnPropertyChanged("RepoLoginCancel"); }
        }

        /// <summary>
        /// Writes all five flags, each raising its own notification, and then derives the visuals
        /// from the arguments.
        /// </summary>
        public void UpdateRepositoryState(bool loggingIn, bool loggedIn, bool loginError,
            bool loggedOut, bool loginCancel, string toolTip)
        {
            this.RepoLoggingIn = loggingIn;
            this.RepoLoggedIn = loggedIn;
            this.RepoLoginError = loginError;
            this.RepoLoggedOut = loggedOut;
            // This writes the property, so RepoLoginCancel raises a change
            // notification here.
            this.RepoLoginCancel = loginCancel;
            
            // update tooltips
            if(!string.IsNullOrEmpty(toolTip))
            {
                // A null or empty toolTip keeps the previous tooltip instead of clearing it.
                this.Tooltip = toolTip;
            }
            
            // The icon changes only when loggedIn or loggedOut is true. If both are true, the
            // logged-out image wins because it is set last. If neither is true, the current icon
            // stays.
            if(loggedIn)
            {
                this.Icon = ProcessImageCollection.GetImageUri("repository_logged_in.gif");
            }
            if(loggedOut)
            {
                this.Icon = ProcessImageCollection.GetImageUri("repository_rep.gif");
            }

            // The overlay is cleared whenever loginError is false, so an old error marker does not
            // outlive a new state.
            if(loginError)
            {
                this.Overlay1 = ProcessImageCollection.GetImageUri("error_co.gif");
            }
            else
            {
                this.Overlay1 = null;
            }
        }


        /// <summary>
        /// The font settings follow the same notify-on-set pattern, so a bound view can restyle an
        /// item without rebuilding it.
        /// </summary>
        public FontWeight FontWeight {
            get
            {
                return fontWeight;
            }
            set
            {
                this.fontWeight = value;
                OnPropertyChanged("FontWeight");
            }
        }

        public FontStyle FontStyle
        {
            get
            {
                return fontStyle;
            }
            set
            {
                this.fontStyle = value;
                OnPropertyChanged("FontStyle");
            }
        }

        #endregion
    }
}
