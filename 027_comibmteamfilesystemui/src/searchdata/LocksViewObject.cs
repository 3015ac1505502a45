using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.search.data;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.dtos;
using System.ComponentModel;
using com.ibm.team.scm.client;
using com.ibm.team.scm.service.rest;
using com.ibm.team.scm.ui.dialogs;
using System;
using System.Windows;
using com.ibm.team.process.common;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.client;

namespace com.ibm.team.filesystem.ui.searchdata
{
    /// <summary>
    /// Container Object for FileSystem Report
    /// </summary>
    public class LocksViewObject : ISearchResultObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Locks wrapper
        /// </summary>
        public LockWrapper Wrapper { get; private set; }

        /// <summary>
        /// String attribute that stores repository location
        /// </summary>
        private readonly string repoURL;

        private Value dto;

        /// <summary>
        ///  Constructor
        /// </summary>
        public LocksViewObject(LockWrapper wrapper, string repoURL)
        {
            Wrapper = wrapper;
            this.repoURL = repoURL;
            dto = null;
        }

        /// <summary>
        /// FontStyle
        /// </summary>
        public string FontStyle
        {
            // Every lock result shows in normal font.
            get { return "Normal";}
        }

        /// <summary>
        /// The DTO; always read as null
        /// </summary>
        public Value DTO
        {
            // The getter always returns null, whatever was last assigned; the setter only stores
            // the value in a private field.
            get { return null;}
            set { dto = value; }
        }

        /// <summary>
        /// Get the repository URL
        /// </summary>
        public string RepositoryURL
        {
            get { return repoURL; }
        }

        /// <summary>
        /// Get the Object type in the result
        /// </summary>
        public string ObjectType
        {
            // Fixed type tag shared by every lock result.
            get { return "Locks"; }
        }

        public string Component { get; set; }

        public string Owner { get; set; }

        public string Name { get; set; }

        public string Stream { get; set; }

#region property changed

        /// <summary>
        /// Event for PropertyChanged tracking of objects.
        /// </summary>
        protected event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The interface event is implemented explicitly and forwards to the protected event, so
        /// outside code can subscribe only through INotifyPropertyChanged.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { PropertyChanged += value; }
            remove { PropertyChanged -= value; }
        }

        /// <summary>
        /// Helper function to notify listeners when a private value on this LocksViewObject
        /// has been changed.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(String propertyName)
        {
            // Needed because raising an event with no handlers would throw a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
#endregion
    }
}
