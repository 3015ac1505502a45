/*
 * Option page for source-control change preferences, with five check boxes that are each mirrored
 * by a private field holding the pending value. InitializeUIOnOpen copies the stored
 * ScmPreferences values into the fields and the check boxes. The click handlers update the fields
 * as the user toggles the boxes, and OnSave writes back only the values that differ from the
 * store. InitializeUIOnOpen must run before OnSave; otherwise every field is still false, and
 * saving would turn off any preference that is currently on.
 */
using com.ibm.team.foundation.preference.pages;
using com.ibm.team.foundation.preference.ui;
using com.ibm.team.scm.common.events;
using com.ibm.team.scm.common.preferences;
using com.ibm.team.scm.ui.resources;
using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.scm.ui.preferences.ui
{
    /// <summary>
    /// Interaction logic for SourceControlOptionUI.xaml
    /// </summary>
    public partial class SourceControlOptionUI : OptionPageUserControl
    {
        /// <summary>
        /// Pending values edited on this page; they reach ScmPreferences only through OnSave.
        /// </summary>
        private bool _showPendingPatchedInPC;
        private bool _promptWhenNewPatchAddedInPC;
        private bool _decoratePCWithBuildErrors;
        private bool _showChangeSetFromWebUILinks;
        private bool _syncPcOnFeedsDeliverEvents;
        
        public SourceControlOptionUI()
        {
            // Label texts are set after InitializeComponent because the named controls are
            // assigned only when the XAML is loaded there.
            InitializeComponent();

            changesHeader.Header = ScmUIResources.CHANGES;
            showPendingPatchedInPcText.Text = ScmUIResources.ShowPendingPatchesPref;
            syncPcOnFeedsDeliverEventsText.Text = ScmUIResources.SyncPCWithDeliverEventsPref;
            promptNewPatchAddedInPcText.Text = ScmUIResources.PromptPatchPref;
            showChangesInCeText.Text = ScmUIResources.ShowCSLinkPref;
            decoratePCWithBuildErrorsText.Text = ScmUIResources.DecorateErrorsInPCPref;
        }

        public override void InitializeUIOnOpen()
        {
            // Each assignment stores the preference in the field and yields the same value for the
            // check box, so field and control start out in step.
            showPendingPatchedInPC.IsChecked = (_showPendingPatchedInPC = ScmPreferences.Instance.ShowPendingPatchedInPC);
            syncPcOnFeedsDeliverEvents.IsChecked = (_syncPcOnFeedsDeliverEvents = ScmPreferences.Instance.SyncPCWithFeedsDeliverEvents);
            promptNewPatchAddedInPC.IsChecked = (_promptWhenNewPatchAddedInPC = ScmPreferences.Instance.PromptWhenNewPatchAddedInPC);
            decoratePCWithBuildErrors.IsChecked = (_decoratePCWithBuildErrors = ScmPreferences.Instance.DecoratePCWithBuildErrors);
            showChangesInCE.IsChecked = (_showChangeSetFromWebUILinks = ScmPreferences.Instance.ShowChangeSetFromWebUILinks);
        }

        /// <summary>
        /// Left empty, so this page keeps no reference to its option page.
        /// </summary>
        public override void SetOptionPage(TeamConcertOptionPage optionPage)
        {
        }

        /// <summary>
        /// Each preference is compared with the store before it is written, so an unchanged
        /// preference runs no setter and raises no event; saving without toggling anything writes
        /// nothing.
        /// </summary>
        public override void OnSave()
        {
            if (ScmPreferences.Instance.ShowPendingPatchedInPC != this._showPendingPatchedInPC)
            {
                ScmPreferences.Instance.ShowPendingPatchedInPC = this._showPendingPatchedInPC;
                
                // broadcast an update
                ScmPreferencesEventArgs scmPreferencesEventArgs = new ScmPreferencesEventArgs(ScmPreferenceType.UI_SHOW_PENDING_PATCHES_IN_PENDING_CHANGES_VIEW, ScmPreferences.Instance.ShowPendingPatchedInPC);
                // Only the pending-patches preference and the build-error decoration preference
                // notify listeners through ScmEventMediator; the other three are written without
                // an event. The event is raised after the store is updated, and it carries the
                // value read back from the store.
                ScmEventMediator.DefaultInstance.OnScmPreferencesChanged(this, scmPreferencesEventArgs);
            }
            if (ScmPreferences.Instance.PromptWhenNewPatchAddedInPC != this._promptWhenNewPatchAddedInPC)
            {
                ScmPreferences.Instance.PromptWhenNewPatchAddedInPC = this._promptWhenNewPatchAddedInPC;
            }
            if (ScmPreferences.Instance.SyncPCWithFeedsDeliverEvents != this._syncPcOnFeedsDeliverEvents)
            {
                ScmPreferences.Instance.SyncPCWithFeedsDeliverEvents = this._syncPcOnFeedsDeliverEvents;
            }
            if (ScmPreferences.Instance.DecoratePCWithBuildErrors != this._decoratePCWithBuildErrors)
            {
                ScmPreferences.Instance.DecoratePCWithBuildErrors = this._decoratePCWithBuildErrors;
                // broadcast an update
                ScmPreferencesEventArgs scmPreferencesEventArgs = new ScmPreferencesEventArgs(ScmPreferenceType.UI_PC_DECORATED_ON_BUILD_ERROR, ScmPreferences.Instance.DecoratePCWithBuildErrors);
                ScmEventMediator.DefaultInstance.OnScmPreferencesChanged(this, scmPreferencesEventArgs);
            }
            if (ScmPreferences.Instance.ShowChangeSetFromWebUILinks != this._showChangeSetFromWebUILinks)
            {
                ScmPreferences.Instance.ShowChangeSetFromWebUILinks = this._showChangeSetFromWebUILinks;
            }
        }

        /// <summary>
        /// A null IsChecked, as from an indeterminate check box, is recorded as false, so saving
        /// would store false for that preference.
        /// </summary>
        private void CheckBox_ShowPendingPatchedInPC_Click(object sender, RoutedEventArgs e)
        {
            this._showPendingPatchedInPC = (showPendingPatchedInPC.IsChecked ?? false);
        }
        private void CheckBox_PromptNewPatchAddedInPC_Click(object sender, RoutedEventArgs e)
        {
            this._promptWhenNewPatchAddedInPC = (promptNewPatchAddedInPC.IsChecked ?? false);
        }
        private void CheckBox_DecoratePCWithErrors_Click(object sender, RoutedEventArgs e)
        {
            this._decoratePCWithBuildErrors = (decoratePCWithBuildErrors.IsChecked ?? false);
        }
        private void showChangesInCE_Click(object sender, RoutedEventArgs e)
        {
            this._showChangeSetFromWebUILinks = (showChangesInCE.IsChecked ?? false);
        }
        private void CheckBox_SyncPcOnFeedsDeliverEvents_Click(object sender, RoutedEventArgs e)
        {
            this._syncPcOnFeedsDeliverEvents = (syncPcOnFeedsDeliverEvents.IsChecked ?? false);
        }
    }
}
