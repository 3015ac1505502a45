using System;
using com.ibm.team.scm.common;
using System.ComponentModel;

namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
    /// <summary>
    /// Workspace/Stream Encapsulater as WorkspaceStreamItem
    /// </summary>
    public class WorkspaceStreamItem : INotifyPropertyChanged
    {
        //The workspace/stream
        private BasicWorkspaceDetails _workspace;
        private bool _isSelected;
        private string _iconName;
        private string _ownerName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workspace"></param>
        public WorkspaceStreamItem(BasicWorkspaceDetails workspace) : this(workspace, null) { }

        /// <summary>
        /// Constructor with ownerName
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="ownerName"></param>
        public WorkspaceStreamItem(BasicWorkspaceDetails workspace, string ownerName)
        {
            _workspace = workspace;
            // Every item starts unselected.
            _isSelected = false;
            _ownerName = ownerName;
        }

        #region properties

        /// <summary>
        /// Returns the Name of the Workspace/Stream
        /// </summary>
        public string Name
        {
            get
            {
                // With an owner, the owner is shown in brackets, such as "main [team]". Without
                // one, only the name is shown.
                if (string.IsNullOrEmpty(_ownerName))
                {
                    return _workspace.Name;
                }
                else
                {
                    return string.Format("{0} [{1}]", _workspace.Name, _ownerName);
                }
            }
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Raises the event only on an actual change, so setting the same value twice
                // notifies once.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public string Icon
        {
            get
            {
                return _iconName;
            }
            set
            {
                _iconName = value;
            }
        }

        public BasicWorkspaceDetails Workspace
        {
            get
            {
                return _workspace;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Check if the name contains the given text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool NameContainsText(string text)
        {
            //The name of the streams and workspaces are exclusively alphanumeric and underscore.
            //since "?" and "*" are dealt with on the server side, we'll replace them with the empty string
            //and just return true (since the default workspaces/streams are the exact string you place in the 
            //text box). The default streams/workspaces do not need to be a subset of the result
            text = text.Replace("?", "").Replace("*", "");
            // Wildcards are removed, then the name is matched as a case-insensitive prefix. For
            // example, "Dev*" matches "dev_main" but not "my_dev".
            return _workspace.Name.ToLower().StartsWith(text.ToLower());
        }

        /// <summary>
        /// Check if the owner contains the given text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool OwnerContainsText(string text)
        {
            // Never matches, so text filtering goes by name only.
            return false;
        }

        /// <summary>
        /// The property changed event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invoke the property changed event
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
