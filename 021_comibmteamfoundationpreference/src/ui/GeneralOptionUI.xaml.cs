/*
 * Shows the notification and current-work checkboxes of the general options page.
 * InitializeUIOnOpen loads both flags from the Preferences and WorkItemPreferences singletons. The
 * checkbox handlers copy each change into a pending field. OnSave writes back only the flags that
 * differ from the stored value, then raises the matching CoreEventsMediator event. The clear
 * button forwards straight to the mediator.
 */
using System;
using System.Windows;
using com.ibm.team.foundation.preference.args;
using com.ibm.team.foundation.core.events;
using com.ibm.team.foundation.preference.data;
using com.ibm.team.foundation.preference.pages;

namespace com.ibm.team.foundation.preference.ui
{
    partial class GeneralOptionUI
    {
        private WebBrowserOptionPage webBrowserOptionPage;
        /// <summary>
        /// Pending values edited through the checkboxes; the stores are untouched until OnSave.
        /// </summary>
        private bool enableNotification;
        private bool enableCurrentWork;
        

        public GeneralOptionUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The clear request is sent on click rather than in OnSave, so it doesn't wait for Apply.
        /// </summary>
        private void OnClickClearButton(object sender, EventArgs e)
        {
            //References are checked in the core events
            CoreEventsMediator.DefaultInstance.OnClearHistory();
        }

      /// <summary>
      /// Resets the pending fields from the stores, discarding any unsaved edits.
      /// </summary>
      public override void InitializeUIOnOpen() {
            enableNotification = Preferences.Instance.EnableNotification;

            // To Show the Alert Checkbox option checked by default
            showAlertCheckBox.IsChecked = enableNotification;

            // Current Work
            enableCurrentWork = WorkItemPreferences.Instance.EnableCurrentWork;
            EnableCurrentWorkCheckBox.IsChecked = enableCurrentWork;
        }

        public override void SetOptionPage(TeamConcertOptionPage optionPage)
        {
          webBrowserOptionPage = optionPage as WebBrowserOptionPage;
        }

        /// <summary>
        /// Example: notification is stored as true and the box is unchecked, so the pending false
        /// differs, is stored, and the event reports false; an unchanged flag raises no event.
        /// Always returns true, so the page's apply is never cancelled here.
        /// </summary>
        public override bool OnSave()
        {
            //Save only if the option select has changed
            if(enableNotification != Preferences.Instance.EnableNotification)
            {
                Preferences.Instance.EnableNotification = enableNotification;

            
            //References are checked in the core events
                CoreEventsMediator.DefaultInstance.OnNotificationPreferenceChanged(
                    new EnableNotificationEventArgs
                          {
                              IsNotificationEnabled = showAlertCheckBox.IsChecked
                          });
            }

            // Current Work
            if (enableCurrentWork != WorkItemPreferences.Instance.EnableCurrentWork)
            {
                WorkItemPreferences.Instance.EnableCurrentWork = enableCurrentWork;

                CoreEventsMediator.DefaultInstance.OnCurrentWorkPreferenceChanged(
                    new CurrentWorkPreferenceEventArgs
                    {
                        IsCurrentWorkEnabled = EnableCurrentWorkCheckBox.IsChecked
                    });
            }
            return true;
        }

        private void OnCheckBoxStatusChange(object sender, RoutedEventArgs e)
        {
            enableNotification = showAlertCheckBox.IsChecked.Value;
        }

        private void OnEnableCurrentWorkStatusChange(object sender, RoutedEventArgs e)
        {
            enableCurrentWork = EnableCurrentWorkCheckBox.IsChecked.Value;
        }
    }
}
