/*
 * Options page that lets the user edit source control preferences held in the shared
 * ScmPreferences singleton. InitializeUIOnOpen copies each stored value into its control and, for
 * most settings, into a mirror field. The click handlers update only those fields, and the radio
 * handler sets a single dirty flag. OnSave validates the max-changes text box, writes back only
 * the values that differ from what is stored, and raises ScmEventMediator preference-changed
 * events for some of them. InitializeUIOnOpen must run before OnSave; otherwise the fields keep
 * their false or zero defaults and would overwrite the stored preferences.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.RTC.NET.diagnostic;
using System.Diagnostics;
using com.ibm.team.foundation.preference.pages;
using com.ibm.team.foundation.preference.ui;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.ui.preferences;

namespace com.ibm.team.scm.ui.preferences.ui
{
    /// <summary>
    /// Interaction logic for SourceControlOptionUI.xaml
    /// </summary>
    public partial class SourceControlOptionUI : OptionPageUserControl
    {
        /// <summary>
        /// Each mirror field holds the current checkbox state and is compared against the stored
        /// preference on save, so unchanged settings are not rewritten.
        /// </summary>
        private bool _showPendingPatchedInPC;
        private bool _promptWhenNewPatchAddedInPC;
        private bool _decoratePCWithBuildErrors;
        private bool _showChangeSetFromWebUILinks;
        private bool _syncPcOnFeedsDeliverEvents;
        /// <summary>
        /// Set by OnRadioChecked; while true, OnSave rewrites all three symbolic-link preferences
        /// from the radio buttons.
        /// </summary>
        private bool _symlinkPreferenceChanged;
        private bool _automaticallyDetectExternalChanges;
        private bool _refreshSandboxAndRemoteChanges;
        private bool _checkForChangesBeforeUpload;
        /// <summary>
        /// Value last loaded or saved, compared against the parsed text box value to decide whether
        /// to save and notify.
        /// </summary>
        private int _maxChangesInChangeset;
        private bool _showInCompleteChangesWarning;

        public SourceControlOptionUI()
        {
            InitializeComponent();
            // Makes the shared preference instance the default source for data bindings on this
            // control.
            this.DataContext = this.Preference;
            // Binds the text box's HostedTextBox text property to its own Text, so calling
            // UpdateSource in OnSave runs PosIntValidationRule and records any errors on the text
            // box.
            Binding b = new Binding { Source = MaxChanges_TextBox , Path = new PropertyPath("Text") };
            b.ValidationRules.Add(new PosIntValidationRule());
            MaxChanges_TextBox.SetBinding(HostedTextBox.TextProperty, b);
        }

        /// <summary>
        /// Returns the process-wide singleton on every call, so every instance of this page reads
        /// and writes the same preferences.
        /// </summary>
        public ScmPreferences Preference
        {
            get
            {
                return ScmPreferences.Instance;
            }
        }

        public override void InitializeUIOnOpen()
        {
            showInCompleteChangesWarningText.Text = com.ibm.team.scm.ui.resources.ScmUILibrary_VSResources.IncompleteChangeWarning_Pref;
            // The chained assignment sets the checkbox and its mirror field to the same stored
            // value.
            showInCompleteChangesWarning.IsChecked = _showInCompleteChangesWarning = ScmPreferences.Instance.DetailsPanePromptOnIncompleteChanges;
            showPendingPatchedInPC.IsChecked = _showPendingPatchedInPC = ScmPreferences.Instance.ShowPendingPatchedInPC;
            syncPcOnFeedsDeliverEvents.IsChecked = _syncPcOnFeedsDeliverEvents = ScmPreferences.Instance.SyncPCWithFeedsDeliverEvents;
            promptNewPatchAddedInPC.IsChecked = _promptWhenNewPatchAddedInPC = ScmPreferences.Instance.PromptWhenNewPatchAddedInPC;
            decoratePCWithBuildErrors.IsChecked = _decoratePCWithBuildErrors = ScmPreferences.Instance.DecoratePCWithBuildErrors;
            showChangesInCE.IsChecked = _showChangeSetFromWebUILinks = ScmPreferences.Instance.ShowChangeSetFromWebUILinks;
            radio_prompt_broken_link.IsChecked = ScmPreferences.Instance.ShowWarningForBrokenSymbolicLinks;
            radio_prompt_interoperable.IsChecked = ScmPreferences.Instance.ShowWarningForNonInteroperableLinks;
            radio_never_prompt.IsChecked = ScmPreferences.Instance.NeverPromptForBrokenLinks;
            automaticallyDetectExternalChanges.IsChecked = _automaticallyDetectExternalChanges = ScmPreferences.Instance.SyncExternalChangesAutomatically;
            checkForChangesBeforeUpload.IsChecked = _checkForChangesBeforeUpload = ScmPreferences.Instance.CheckForChangesBeforeUpload;
            refreshSandboxAndRemoteChanges.IsChecked = _refreshSandboxAndRemoteChanges = ScmPreferences.Instance.RefreshSandboxAndRemoteChangesInPC;
            // This control has no mirror field; on save only RefreshSandboxAndRemoteChangesInPC is
            // written.
            refreshRemoteChanges.IsChecked = ScmPreferences.Instance.RefreshRemoteChangesInPC;
            // Keeping the loaded value lets OnSave detect whether the text box was edited.
            _maxChangesInChangeset = ScmPreferences.Instance.MaxChangesInChangeset;
            MaxChanges_TextBox.Text = _maxChangesInChangeset.ToString();
        }

        public override void SetOptionPage(TeamConcertOptionPage optionPage)
        {
         
        }

        /// <summary>
        /// Returns false and writes nothing when the max-changes text fails validation; otherwise
        /// it saves each changed setting and returns true.
        /// </summary>
        public override bool OnSave()
        {
            // Pushing the text through the binding runs the validation rule now, so the error
            // check below reflects the current text.
            this.MaxChanges_TextBox.GetBindingExpression(HostedTextBox.TextProperty).UpdateSource();
            bool passValidation = System.Windows.Controls.Validation.GetErrors(this.MaxChanges_TextBox).Count == 0;
            if (!passValidation)
            {
                return false;
            }
          
            // Save pending patch sync option 
            
            if (ScmPreferences.Instance.ShowPendingPatchedInPC != _showPendingPatchedInPC)
            {
                // The preference is written before the event is built, so the event carries the
                // new value and listeners reading the singleton see it too.
                ScmPreferences.Instance.ShowPendingPatchedInPC = _showPendingPatchedInPC;
                ScmPreferencesEventArgs e = new ScmPreferencesEventArgs(ScmPreferenceType.SHOW_PENDING_PATCHES_IN_PC, ScmPreferences.Instance.ShowPendingPatchedInPC);
                ScmEventMediator.DefaultInstance.OnScmPreferencesChanged(this, e);
            }

            // These three settings are saved without raising a preference-changed event.
            if (ScmPreferences.Instance.DetailsPanePromptOnIncompleteChanges != _showInCompleteChangesWarning)
            {
                ScmPreferences.Instance.DetailsPanePromptOnIncompleteChanges = _showInCompleteChangesWarning;
            }
            if (ScmPreferences.Instance.PromptWhenNewPatchAddedInPC != _promptWhenNewPatchAddedInPC)
            {
                ScmPreferences.Instance.PromptWhenNewPatchAddedInPC = _promptWhenNewPatchAddedInPC;
            }
            if (ScmPreferences.Instance.SyncPCWithFeedsDeliverEvents != _syncPcOnFeedsDeliverEvents)
            {
                ScmPreferences.Instance.SyncPCWithFeedsDeliverEvents = _syncPcOnFeedsDeliverEvents;
            }
          
            // Set the build errors
            if (ScmPreferences.Instance.DecoratePCWithBuildErrors != _decoratePCWithBuildErrors)
            {
                ScmPreferences.Instance.DecoratePCWithBuildErrors = _decoratePCWithBuildErrors;
                ScmPreferencesEventArgs e = new ScmPreferencesEventArgs(ScmPreferenceType.DECORATE_PENDING_CHANGES_WITH_BUILD_ERRORS, ScmPreferences.Instance.DecoratePCWithBuildErrors);
                ScmEventMediator.DefaultInstance.OnScmPreferencesChanged(this, e);
            }
            if (ScmPreferences.Instance.ShowChangeSetFromWebUILinks != _showChangeSetFromWebUILinks)
            {
                ScmPreferences.Instance.ShowChangeSetFromWebUILinks = _showChangeSetFromWebUILinks;
            }

            // Set the auto detect external changes option
            if (ScmPreferences.Instance.SyncExternalChangesAutomatically != _automaticallyDetectExternalChanges)
            {
                ScmPreferences.Instance.SyncExternalChangesAutomatically = _automaticallyDetectExternalChanges;
                ScmPreferencesEventArgs e = new ScmPreferencesEventArgs(ScmPreferenceType.SYNC_EXTERNAL_CHANGES_AUTOMATICALLY, ScmPreferences.Instance.SyncExternalChangesAutomatically);
                ScmEventMediator.DefaultInstance.OnScmPreferencesChanged(this, e);
            }

            // Set the check for changes
            if (ScmPreferences.Instance.CheckForChangesBeforeUpload != _checkForChangesBeforeUpload)
            {
                ScmPreferences.Instance.CheckForChangesBeforeUpload = _checkForChangesBeforeUpload;
                ScmPreferencesEventArgs e = new ScmPreferencesEventArgs(ScmPreferenceType.CHECK_IN_CHANGES_BEFORE_UPLOAD, ScmPreferences.Instance.CheckForChangesBeforeUpload);
                ScmEventMediator.DefaultInstance.OnScmPreferencesChanged(this, e);
            }

            // Set the Refresh type
            if (ScmPreferences.Instance.RefreshSandboxAndRemoteChangesInPC != _refreshSandboxAndRemoteChanges)
            {
                ScmPreferences.Instance.RefreshSandboxAndRemoteChangesInPC = _refreshSandboxAndRemoteChanges;
                ScmPreferencesEventArgs e = new ScmPreferencesEventArgs(
                        ScmPreferenceType.REFRESH_SANDBOX_AND_REMOTE_CHANGES_IN_PC,
                        ScmPreferences.Instance.RefreshSandboxAndRemoteChangesInPC);
                ScmEventMediator.DefaultInstance.OnScmPreferencesChanged(this, e);
            }

            // Each radio preference becomes true only when its button's IsChecked is true; false
            // or null gives false.
            if (_symlinkPreferenceChanged) 
            {
                ScmPreferences.Instance.ShowWarningForBrokenSymbolicLinks = radio_prompt_broken_link.IsChecked.GetValueOrDefault() && radio_prompt_broken_link.IsChecked.HasValue;
                ScmPreferences.Instance.ShowWarningForNonInteroperableLinks = radio_prompt_interoperable.IsChecked.GetValueOrDefault() && radio_prompt_interoperable.IsChecked.HasValue;
                ScmPreferences.Instance.NeverPromptForBrokenLinks = radio_never_prompt.IsChecked.GetValueOrDefault() && radio_never_prompt.IsChecked.HasValue;
            }

            // Set the max changes in a changeset
            if (_maxChangesInChangeset != ReadMaxNumberOfChangesValue())
            {
                _maxChangesInChangeset = ReadMaxNumberOfChangesValue();
                ScmPreferences.Instance.MaxChangesInChangeset = _maxChangesInChangeset;
                // The event carries true rather than the count, so listeners must read
                // MaxChangesInChangeset from the singleton.
                ScmPreferencesEventArgs e = new ScmPreferencesEventArgs(ScmPreferenceType.MAX_CANGES_IN_CHANGESET, true);
                ScmEventMediator.DefaultInstance.OnScmPreferencesChanged(this, e);
            }

            return true;
        }

        /// <summary>
        /// Click handlers change only the mirror fields; nothing reaches the preferences until
        /// OnSave.
        /// </summary>
        private void CheckBox_ShowPendingPatchedInPC_Click(object sender, RoutedEventArgs e)
        {
            // True only when IsChecked is true; an unchecked or indeterminate (null) box gives
            // false.
            _showPendingPatchedInPC = showPendingPatchedInPC.IsChecked.GetValueOrDefault() && showPendingPatchedInPC.IsChecked.HasValue;
        }

        private void CheckBox_PromptNewPatchAddedInPC_Click(object sender, RoutedEventArgs e)
        {
            _promptWhenNewPatchAddedInPC = promptNewPatchAddedInPC.IsChecked.GetValueOrDefault() && promptNewPatchAddedInPC.IsChecked.HasValue;
        }

        private void CheckBox_DecoratePCWithErrors_Click(object sender, RoutedEventArgs e)
        {
            _decoratePCWithBuildErrors = decoratePCWithBuildErrors.IsChecked.GetValueOrDefault() && decoratePCWithBuildErrors.IsChecked.HasValue;
        }

        private void showChangesInCE_Click(object sender, RoutedEventArgs e)
        {
            _showChangeSetFromWebUILinks = showChangesInCE.IsChecked.GetValueOrDefault() && showChangesInCE.IsChecked.HasValue;
        }
       
        private void CheckBox_SyncPcOnFeedsDeliverEvents_Click(object sender, RoutedEventArgs e)
        {
            _syncPcOnFeedsDeliverEvents = syncPcOnFeedsDeliverEvents.IsChecked.GetValueOrDefault() && syncPcOnFeedsDeliverEvents.IsChecked.HasValue;
        }

        /// <summary>
        /// Checking any radio button marks the whole symbolic-link group for rewriting, even if the
        /// final choice matches what is stored.
        /// </summary>
        private void OnRadioChecked(object sender, RoutedEventArgs e)
        {
            _symlinkPreferenceChanged = true;

        }

        private void CheckBox_AutomaticallyDetectExternalChanges_Click(object sender, RoutedEventArgs e)
        {
            _automaticallyDetectExternalChanges = automaticallyDetectExternalChanges.IsChecked.GetValueOrDefault() && automaticallyDetectExternalChanges.IsChecked.HasValue;
        }

        /// <summary>
        /// Reads only refreshSandboxAndRemoteChanges, whichever control raised the event, so that
        /// control's state alone decides the saved refresh type.
        /// </summary>
        private void OnRefreshPreferenceChange(object sender, RoutedEventArgs e)
        {
            _refreshSandboxAndRemoteChanges =
                refreshSandboxAndRemoteChanges.IsChecked.GetValueOrDefault()
                && refreshSandboxAndRemoteChanges.IsChecked.HasValue;
        }
        

        private void CheckBox_CheckForChangesBeforeUpload_Click(object sender, RoutedEventArgs e)
        {
            _checkForChangesBeforeUpload = checkForChangesBeforeUpload.IsChecked.GetValueOrDefault() && checkForChangesBeforeUpload.IsChecked.HasValue;
        }

        /// <summary>
        /// Mirrors the incomplete-changes warning checkbox; saved without an event.
        /// </summary>
        private void CheckBox_ShowInCompleteChangesWarning_Click(object sender, RoutedEventArgs e)
        {
            _showInCompleteChangesWarning = showInCompleteChangesWarning.IsChecked.GetValueOrDefault() && showInCompleteChangesWarning.IsChecked.HasValue;
        }

        /// <summary>
        /// Parses the text box with PosIntValidationRule.ReadIntegerValue and returns the number if
        /// it is above zero. For example, "250" gives 250, while "0" logs a warning and gives 1000.
        /// </summary>
        private int ReadMaxNumberOfChangesValue()
        {
            int result;
            PosIntValidationRule.ReadIntegerValue(MaxChanges_TextBox.Text, out result);
            if (result > 0)
            {
                return result;
            }
            RTCTrace.Msg(TraceLevel.Warning,"Could not read maximum number of changes in change set value");
            // A value of zero or less is never returned; the fallback keeps the stored maximum
            // positive.
            return 1000;
        }
    }
}
