/*
 * Shows a dialog for requesting a build of a definition, optionally as a personal build against a
 * repository workspace the user picks, and for adding, editing or removing build properties first.
 * The constructor sets default control states and calls GetDefintion, which fetches the definition
 * on an operation runner, resolves workspace-kind property values to workspace names, and then
 * fills the property list in its completion callback. The selected workspace, the required
 * workspace property and the observable property list are shared by the event handlers and read by
 * the overrides that expose the user's choices. SetSubmitButton is re-run after every change that
 * affects whether the request may be submitted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using com.ibm.team.build;
using com.ibm.team.build.client;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.build.ui;
using com.ibm.team.filesystem.changeset;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.scm.build.ui {
    /// <summary>
    /// Class that displays a window to the user that contains the necessary
    /// fields to request a new build on a team artifact.
    /// </summary>
    public partial class RequestBuild : com.ibm.team.build.ui.RequestBuild {
        
        #region Members

        /// <summary>
        /// Supplies the build Id shown in the text box, plus the RepositoryURL and ItemId used to
        /// fetch the definition and to open the edit dialog.
        /// </summary>
        private readonly BuildDefinitionWrapper defWrapper;

        /// <summary>
        /// Workspace chosen through the browse button. It stays null until one is picked and is
        /// reset to null on every click of the personal build checkbox.
        /// </summary>
        private BasicWorkspaceDetails selectedWorkspace;

        /// <summary>
        /// Holds the definition's required, non-generic-editable workspace-kind property. It is
        /// never added to the list view. It stays null when the definition has no such property,
        /// and then no workspace property is returned for a personal build.
        /// </summary>
        private BuildPropertyData pvtBuildWorksapceData;

        /// <summary>
        /// Bound to the list view as its DataContext, so adds, removals and edits made through this
        /// collection show up in the list.
        /// </summary>
        private readonly ObservableCollection<BuildPropertyData> itemsSource;

        /// <summary>
        /// Collects the entries the user removed, in removal order. GetRemovedProperties returns
        /// this same instance.
        /// </summary>
        private List<BuildPropertyData> removedProperties;

        /// <summary>
        /// Maps workspace item ids to workspace names. It is filled inside the fetch operation and
        /// read by PopulateProperties to choose display values.
        /// </summary>
        private IDictionary<string, string> wsId2Name;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent"></param>
        public RequestBuild(DependencyObject parent, BuildDefinitionWrapper wrapper) {
            InitializeComponent();
            // set ownership for modal child window per http://msdn.microsoft.com/en-us/library/bb613655.aspx
            WPFUtil.ParentToWin32Window(parent, this);

            defWrapper = wrapper;

            selectedWorkspace = null;
            itemsSource = new ObservableCollection<BuildPropertyData>();
            removedProperties = new List<BuildPropertyData>(1);

            // default values
            buildTextBox.Text = wrapper.Id;
            // Defaults leave the box unchecked, so SetSubmitButton below enables submit at once
            // while the definition is still being fetched.
            personalBuildCheckBox.IsChecked = false;
            repoBrowseButton.IsEnabled = false;
            editPropButton.IsEnabled = false;
            removePropButton.IsEnabled = false;
            propertyDescriptionlabel.Text = string.Empty;

            // make the build options and properties expanders start out as disabled until
            // we can populate and display them.
            buildOptionsExpander.IsEnabled = false;
            buildPropertiesExpander.IsEnabled = false;
            wsId2Name = new Dictionary<string, string>();
            // Starts the fetch. The expanders stay disabled until its completion callback enables
            // them.
            GetDefintion();
            SetSubmitButton();
        }
        /// <summary>
        /// When personal build is checked, submit needs a chosen workspace; for example, checked
        /// with selectedWorkspace null disables it. Unchecked always enables it.
        /// </summary>
        private void SetSubmitButton() {
            if (personalBuildCheckBox.IsChecked == true) {
                submitButton.IsEnabled = selectedWorkspace != null; 
            } else {
                submitButton.IsEnabled = true;
            }
        }
        /// <summary>
        /// Retrieves the build defintion that corresponds to the selected workspace.
        /// Once retrieved the build options/properties (if any) are populated on this dialog.
        /// </summary>
        private void GetDefintion() {
            // Progress for the fetch is reported through the status bar viewer tied to this
            // window.
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, BuildUIResourceUtil.FetchingBuildData);
            var runner = new OperationRunner<BuildDefinitionWrapper, BuildDefinition>(viewer);
            // The work delegate receives defWrapper as its argument and writes wsId2Name, which
            // the completion callback later reads through PopulateProperties.
            runner.Run((argument, monitor) => {
                try {
                    // The monitor is given 100 units, and half of them are reported once the
                    // repository has been resolved.
                    monitor = ProgressMonitorUtil.BeginWork(monitor, BuildUIResourceUtil.FetchingBuildDef, 100);
                    var repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(argument.RepositoryURL);

                    monitor.Worked(50);

                    var definition = BuildClient.DefaultInstance
                        .GetDefinition(repo, argument.ItemId);
                    if (definition != null && definition.Properties != null) {
                        // Cleared before refilling so names from an earlier fetch are not kept.
                        wsId2Name.Clear();
                       foreach (var buildProperty in definition.Properties) {
                           // Only properties that will be displayed, have a non-empty value and
                           // are workspace kind are looked up. An id already resolved is skipped,
                           // so duplicate ids cost one lookup.
                           if (shouldDisplayProperty(buildProperty) &&
                                !String.IsNullOrEmpty(buildProperty.Value) &&
                                BuildPropertyData.WORKSPACE_KIND.Equals(buildProperty.Kind) && !wsId2Name.ContainsKey(buildProperty.Value))
                            {
                                // A failing lookup is traced and skipped. That property then
                                // displays its raw id.
                                try {
                                    var wsDTO = ScmClient.DefaultInstance.GetWorkspace(repo, buildProperty.Value, null );
                                    if (wsDTO != null && wsDTO.Workspace != null) {
                                        wsId2Name[buildProperty.Value] = wsDTO.Workspace.Name;
                                    }
                                } catch ( Exception e ) {
                                    RTCTrace.Exception(e);
                                }
                            }
                        }
                    }
                    return definition;
                } finally {
                    // Runs even when the fetch throws, so the progress viewer is always finished.
                    monitor.Done();
                }
            }, defWrapper, (argument, result, isCanceled, exception) => {
                try {
                    // On cancel, error or a null definition, both expanders stay disabled and the
                    // user can still submit without editing properties.
                    if (isCanceled || exception != null || result == null) {
                        buildOptionsExpander.IsEnabled = false;
                        buildPropertiesExpander.IsEnabled = false;
                    } else {
                        // When Properties is null, the expanders keep their disabled state from
                        // the constructor.
                        if (result.Properties != null) {
                            buildOptionsExpander.IsEnabled = true;
                            buildPropertiesExpander.IsEnabled = true;
                            PopulateProperties(result.Properties);
                            // The options expander is hidden unless a configuration element
                            // carries the Jazz SCM id.
                            if (!IsBuildScmConfiguration(result.ConfigurationElements)) {
                                buildOptionsExpander.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                } catch (Exception) {
                    //There are no build options to populate
                    buildOptionsExpander.IsEnabled = false;
                    buildPropertiesExpander.IsEnabled = false;
                } finally {
                    // Submit state is recomputed whatever the outcome, including exceptions thrown
                    // while populating.
                    SetSubmitButton();
                }
            });
        }
        /// <summary>
        /// Simplify the tests for determining whether we should display a build properrty
        /// </summary>
        /// <param name="buildProperty">the build property</param>
        /// <returns>true if we should display the property; false otherwise</returns>
        private static bool shouldDisplayProperty(BuildProperty buildProperty) {
            // Hides null properties, properties not marked for generic editing, and the scheduled
            // property.
            return buildProperty != null &&
                buildProperty.GenericEditAllowed &&
                !(BuildPropertyData.SCHEDULED_PROPERTY.Equals(buildProperty.Name)); 
        }
        /// <summary>
        /// Populates the properties table.
        /// </summary>
        /// <param name="properties"></param>
        private void PopulateProperties(IEnumerable<BuildProperty> properties) {
            // Branches are checked in order. Optional string-kind properties are listed whatever
            // their edit flag. A required, non-generic-editable workspace property is captured as
            // the personal build workspace and marked ADD but not listed; if there are several,
            // the last one wins. Any other displayable property is listed with its workspace name
            // in place of its id.
            if (properties != null) {
                foreach (BuildProperty str in properties) {
                    if (!str.Required && str.Kind != null && BuildPropertyData.STRING_KIND.Equals(str.Kind)) {
                        BuildPropertyData pData = new BuildPropertyData(str.Name, str.Value, str.Description);
                        itemsSource.Add(pData);
                    } else if (!str.GenericEditAllowed && str.Required && str.Kind != null &&
                               BuildPropertyData.WORKSPACE_KIND.Equals(str.Kind)) {
                        pvtBuildWorksapceData = new BuildPropertyData(str.Name, str.Value, str.Description, str.Kind, false, true);
                        pvtBuildWorksapceData.Status = BuildPropertyStatus.ADD;
                    } else if ( shouldDisplayProperty( str ) ) {
                        String displayValue = str.Value;
                        if (!string.IsNullOrEmpty(str.Value)) {
                            // TryGetValue sets displayValue to null on a miss, so the raw value is
                            // restored. For example, an id with no map entry displays as the id
                            // itself, while a mapped id displays the name and keeps the id as its
                            // internal value.
                            if (!wsId2Name.TryGetValue(str.Value, out displayValue)) {
                                displayValue = str.Value;
                            }
                        }
                        BuildPropertyData pData = new BuildPropertyData(str.Name, displayValue, str.Value, str.Description, str.Kind, str.GenericEditAllowed, str.Required);
                        itemsSource.Add(pData);
                    }
                }
            }
            // Set even when properties is null, so the list then binds to an empty collection.
            propertiesListView.DataContext = itemsSource;
        }

        /// <summary>
        /// Returns true at the first element whose ElementId matches. Null or empty input returns
        /// false.
        /// </summary>
        private static bool IsBuildScmConfiguration(IEnumerable<BuildConfigurationElement> param) {
            if (param != null) {
                foreach (BuildConfigurationElement buildConfigurationElement in param) {
                    if (buildConfigurationElement.ElementId != null && buildConfigurationElement.ElementId.Equals("com.ibm.team.build.jazzscm")) {
                        return true;
                    }
                }
            }
            return false;
        }

        #region Events
        
        /// <summary>
        /// Performs the necessary updates to the UI that persist around the
        /// personal build checkbox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void personalBuildCheckBox_Clicked(object sender, RoutedEventArgs e) {
            // Browse is enabled only when checked. Text and selection are cleared on both checking
            // and unchecking, so a workspace from an earlier check is never reused.
            repoBrowseButton.IsEnabled = personalBuildCheckBox.IsChecked == true;

            //set default value as null avoid to request build with empty personal build workspace
            repositoryWorksapceTextBox.Text = null;
            selectedWorkspace = null;

            SetSubmitButton();
        }

        /// <summary>
        /// Opens up the repository browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void repoBrowseButton_Click(object sender, RoutedEventArgs e) {

            // The picker is limited to workspaces. A null result, such as a cancelled picker,
            // keeps the previous selection.
            BasicWorkspaceDetails workspaceItem = Util.GetSelectedWorkspaceOrStream(this, defWrapper, false, SelectionType.WORKSPACES);

            if (workspaceItem != null) {
                selectedWorkspace = workspaceItem;
                repositoryWorksapceTextBox.Text = selectedWorkspace.Name;
            }

            SetSubmitButton(); 
        }

        /// <summary>
        /// Set DialoResult to true when users is trying to click the Request Build button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void submitButton_Click( object sender, RoutedEventArgs e ) {
            // Setting DialogResult closes this modal window with a true result.
            this.DialogResult = true;
        }

        /// <summary>
        /// Click event on the add property button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddPropButton_Click(object sender, RoutedEventArgs e) {
            AddBuildProperty window = new AddBuildProperty(this);
            WPFUtil.ShowModalDialog(window);
            // The new property is appended only when the add dialog returned true.
            if (window.DialogResult == true) {
                itemsSource.Add(window.GetAddedProperty());
            }

        }

        /// <summary>
        /// Click event on the remove property button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemovePropButton_Click(object sender, RoutedEventArgs e) {
            BuildPropertyData pData = propertiesListView.SelectedItem as BuildPropertyData;
            if (pData != null) {
                // Recorded before removal whatever the entry's status, so a property added in this
                // session also appears in the removed list.
                removedProperties.Add(pData);
                itemsSource.Remove(pData);
            }
        }

        /// <summary>
        /// Returns a value that indicates whether the build is a personal build.
        /// </summary>
        /// <returns></returns>
        public override bool IsPersonalBuild() {
            return personalBuildCheckBox.IsChecked == true;
        }

        /// <summary>
        /// Gets the build properties when new or modified.
        /// </summary>
        /// <returns></returns>
        public override List<BuildPropertyData> GetNewModifiedProperties() {
            List<BuildPropertyData> properties = new List<BuildPropertyData>();
            // The workspace property is included only when personal build is checked, a workspace
            // was picked and the definition had that property. Both Value and InternalValue become
            // the workspace item id.
            if ((personalBuildCheckBox.IsChecked == true) && (selectedWorkspace != null) && (pvtBuildWorksapceData != null)) {
                pvtBuildWorksapceData.Value = pvtBuildWorksapceData.InternalValue = selectedWorkspace.ItemId;
                properties.Add(pvtBuildWorksapceData); 
            }
            // Only entries with ADD or MODIFY status are returned, so definition properties the
            // user left untouched are omitted.
            foreach (BuildPropertyData data in itemsSource) {
                if (data.Status == BuildPropertyStatus.ADD || data.Status == BuildPropertyStatus.MODIFY) {
                    properties.Add(data);
                }
            }
            return properties;
        }

        /// <summary>
        /// Returns the removed build properties.
        /// </summary>
        /// <returns></returns>
        public override List<BuildPropertyData> GetRemovedProperties() {
            return removedProperties;
        }

        /// <summary>
        /// Edit the build property on button click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditPropButton_Click(object sender, RoutedEventArgs e) {
            EditProperty(propertiesListView.SelectedItem as BuildPropertyData);
        }

        /// <summary>
        /// Edit the build property on double click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertiesListView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // Ignores double-clicks that did not come from a ListView.
            if (!(sender is ListView)) {
                return;
            }
            DependencyObject source = e.OriginalSource as DependencyObject;
            // Walks up the visual tree from the clicked element, so double-clicks on the header or
            // on empty space below the rows find no ListViewItem and are ignored.
            while (source != null && !(source is ListViewItem)) {
                source = VisualTreeHelper.GetParent(source);
            }
            if (source == null) {
                return;
            }
            EditProperty(propertiesListView.SelectedItem as BuildPropertyData);
        }

        private void EditProperty(BuildPropertyData pData) {
            if (pData != null) {
                // The edit dialog gets a repository resolved from the wrapper's URL and the
                // property's current values, including its internal value.
                EditBuildPropery editWindow = new EditBuildPropery(this, TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(defWrapper.RepositoryURL), pData.Name, pData.Value, pData.Description, pData.Kind, pData.InternalValue);
                WPFUtil.ShowModalDialog(editWindow);
                if (editWindow.DialogResult == true) {
                    BuildPropertyData newData = editWindow.GetEditedProperty();
                    if (newData != null) {
                        pData.Name = newData.Name;
                        pData.Value = newData.Value;
                        pData.InternalValue = newData.InternalValue;
                        this.propertyDescriptionlabel.Text = pData.Description = newData.Description;
                        // An edited property is marked ADD, so GetNewModifiedProperties returns
                        // it.
                        pData.Status = BuildPropertyStatus.ADD;
                    }
                }
            }
        }

        private void propertiesListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            BuildPropertyData pData = propertiesListView.SelectedItem as BuildPropertyData;
            // Edit and remove are enabled only while a row is selected, and the description label
            // follows the selection.
            if (pData != null) {
                this.propertyDescriptionlabel.Text = pData.Description;
                editPropButton.IsEnabled = true;
                removePropButton.IsEnabled = true;
            } else {
                this.propertyDescriptionlabel.Text = string.Empty;
                editPropButton.IsEnabled = false;
                removePropButton.IsEnabled = false;
            }
        }
        #endregion
    }
}
