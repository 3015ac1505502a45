using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.process.common;
using com.ibm.team.process.ui.resources;
using com.ibm.team.process.ui.usercontrols.processareapicker;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.ui.dialogs.processareapicker
{
    /// <summary>
    /// A dialog around the ProcessAreaPicker: the user picks a project area or, when team areas are
    /// shown, a team area of the given repository (else of every logged-in repository). OK is enabled
    /// once an area is selected; the selection is kept only when the dialog ends with OK, so after
    /// Cancel both SelectedProjectArea and SelectedTeamArea are null.
    /// </summary>
    public partial class ProcessAreaPickerDialog : RTCDialog
    {
        public ProcessAreaPickerDialog(DependencyObject parent)
            : this(parent, true)
        {
        }

        public ProcessAreaPickerDialog(DependencyObject parent, bool showTeamAreas)
            : this(parent, showTeamAreas, null, null)
        {
        }

        public ProcessAreaPickerDialog(DependencyObject parent, bool showTeamAreas, String dialogTitle, String panelSummary)
            : this(parent, new List<ITeamRepository>(TeamPlatform.GetTeamRepositoryClient().GetConnectedTeamRepositories()), showTeamAreas, dialogTitle, panelSummary)
        {
        }

        public ProcessAreaPickerDialog(DependencyObject parent, ITeamRepository repository, bool showTeamAreas)
            : this(parent, new List<ITeamRepository> { repository }, showTeamAreas, null, null)
        {
        }

        private ProcessAreaPickerDialog(DependencyObject parent, List<ITeamRepository> repositories, bool showTeamAreas, String dialogTitle, String panelSummary)
            : base(parent)
        {
            InitializeComponent();
            this.Title = dialogTitle ?? ProcessUIResources.PROJECT_AREA_ITEM_SELECTION;
            this.TopStackPanel.PanelName = this.Title;
            this.TopStackPanel.PanelSummary = panelSummary ?? (showTeamAreas ? ProcessUIResources.ProcessAreaPickerDialog_SUMMARY : ProcessUIResources.ProcessAreaPickerDialog_SUMMARY_PROJECT_AREA);
            this.ButtonPanel.SetActionHandler(this);
            this.ButtonPanel.EnableActionButton = false;
            this.ButtonPanel.EnableCancelButton = true;
            this.Picker.ProcessAreaSelected += delegate { this.ButtonPanel.EnableActionButton = true; };
            this.Picker.NoProcessAreaFetched += delegate { this.TopStackPanel.OnError(ProcessUIResources.ProjectArea_NoEntriesAvailable); };
            this.Picker.SetRepositories(repositories, showTeamAreas);
        }

        public ProjectAreaWorkingCopy SelectedProjectArea { get; private set; }

        public TeamAreaWorkingCopy SelectedTeamArea { get; private set; }

        public override void PerformAction()
        {
            this.SelectedProjectArea = this.Picker.SelectedProjectArea;
            this.SelectedTeamArea = this.Picker.SelectedTeamArea;
            base.PerformAction();
        }
    }
}
