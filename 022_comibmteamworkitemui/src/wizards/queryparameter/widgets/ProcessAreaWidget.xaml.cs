/*
 * Builds a query-parameter widget that lists project areas, team areas or both for the user to
 * pick from. The constructor reads the parameter name, fills the title and variable checkboxes,
 * and sets the visibility flags from the presentation type. It then starts an operation that reads
 * those flags and the stored project area and builds a flat list of UIItemDTO rows, with team
 * areas indented by leading spaces. The completion callback binds that list to WidgetListBox.
 * Later, UpdateSelectedValues returns the Ids of the selected rows, and ParameterName exposes the
 * name found at construction.
 */
using com.ibm.team.process.common;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using com.ibm.team.process.client;
using com.ibm.team.process.client.internalimpl;
using com.ibm.team.foundation.ui;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.core.operationrunner;
using System.Diagnostics;
using System.Collections;
using System.Windows.Documents;

namespace com.ibm.team.workitem.ui.wizards.queryparameter.widgets
{
    /// <summary>
    /// Interaction logic for ProcessAreaWidget.xaml
    /// </summary>
    public partial class ProcessAreaWidget : UserControl, IQueryAttributeWidget
    {
        /// <summary>
        /// Context area: it is listed alone when all project areas are not shown, and its Parent is
        /// passed when fetching all project areas.
        /// </summary>
        private com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea;
        private string parameterName;
        /// <summary>
        /// These three flags are set only by SetTeamAreaVisibility and read by GetListValuesRun;
        /// all stay false unless the type is "teamArea" or "teamAreaList".
        /// </summary>
        private bool showTeamAreas;
        private bool showAllProjectAreas;
        private bool showProjectArea;

        public ProcessAreaWidget(com.ibm.team.process.common.ProjectAreaWorkingCopy projectArea, QueryAttributePresentation presentation)
        {
            InitializeComponent();
            this.projectArea = projectArea;
            parameterName = GetParameterName(presentation.AttributeExpressionDTO.Values);
            UpdateTitleAndOptions(presentation);
            // Must run before GetValuesAndUpdateUI, because the operation started there reads the
            // flags set here.
            SetTeamAreaVisibility(presentation.Type);
            GetValuesAndUpdateUI(presentation);
        }

        private void SetTeamAreaVisibility(string type)
        {
            if (String.IsNullOrEmpty(type))
            {
                return;
            }

            // Any other type leaves all three flags false, so the list built later has no rows and
            // the list box gets no data.
            switch (type)
            {
                // A single team-area parameter lists the team areas of the context project area
                // only, without a project area row.
                case "teamArea":
                    showTeamAreas = true;
                    showAllProjectAreas = false;
                    showProjectArea = false;
                    break;
                // A list parameter shows every project area fetched from the server, each followed
                // by its team areas.
                case "teamAreaList":
                    showTeamAreas = true;
                    showAllProjectAreas = true;
                    showProjectArea = true;
                    break;
            }
        }

        private void UpdateTitleAndOptions(QueryAttributePresentation presentation)
        {
            TitleBlock.Inlines.Add(new Bold(new Run(presentation.Label)));
            TitleBlock.Inlines.Add(new Run("  "));
            TitleBlock.Inlines.Add(new Italic(new Run(presentation.AttributeExpressionDTO.Operator.Label)));

            List<VariableDTO> variables = presentation.Variables;
            if (variables != null && variables.Count > 0)
            {
                foreach (VariableDTO variable in variables)
                {
                    // Each variable becomes a checkbox carrying its VariableDTO in
                    // CommandParameter; UpdateSelectedVariables in this class returns null and
                    // does not read the checkboxes.
                    CheckBox checkbox = new CheckBox();
                    checkbox.Margin = new System.Windows.Thickness(10, 0, 10, 0);
                    checkbox.Content = variable.Label;
                    checkbox.CommandParameter = variable;
                    CheckBoxStack.Children.Add(checkbox);
                }
            }
        }

        /// <summary>
        /// Adds the team before its descendants, depth first, so children follow their parent. The
        /// prefix doubles per level: with the caller's six-space gap, a top-level team gets 6
        /// spaces, a child 12 and a grandchild 24.
        /// </summary>
        private void AddTeamArea(TeamAreaWorkingCopy team, string gap, List<UIItemDTO> UIItemList)
        {
            if (team == null)
            {
                return;
            }

            UIItemDTO item = new UIItemDTO();
            // Only Id and Label are set for team rows; Name stays unset, unlike project area rows.
            item.Id = team.ItemId;
            item.Label = gap + team.Name;
            UIItemList.Add(item);

            if (team.Children != null && team.Children.Count > 0)
            {
                foreach (TeamAreaWorkingCopy children in team.Children)
                {
                    AddTeamArea(children, gap + gap, UIItemList);
                }
            }
        }

        /// <summary>
        /// Returns the Name of the first value whose Id is "parameterVariable", or null when the
        /// array is null, empty or has no such entry.
        /// </summary>
        private String GetParameterName(UIItemDTO[] dtoArrary)
        {
            if (dtoArrary == null || dtoArrary.Length == 0)
            {
                return null;
            }

            foreach (UIItemDTO dto in dtoArrary)
            {
                if (!String.IsNullOrEmpty(dto.Id) && dto.Id.Equals("parameterVariable"))
                {
                    return dto.Name;
                }
            }

            return null;
        }

        private void GetValuesAndUpdateUI(QueryAttributePresentation presentation)
        {
            // OperationRunner reports progress in the status bar; GetListValuesRun does the work,
            // and GetListValuesRunCompleted receives its result, the cancel flag or the exception.
            IProgressViewer viewer = new VsStatusbarProgressViewer(this, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES);
            OperationRunner<QueryAttributePresentation, List<UIItemDTO>> runner = new OperationRunner<QueryAttributePresentation, List<UIItemDTO>>(viewer);
            runner.Run(new OperationRunner<QueryAttributePresentation, List<UIItemDTO>>.RunWithProgress(GetListValuesRun), presentation, new OperationRunner<QueryAttributePresentation, List<UIItemDTO>>.RunCompleted(GetListValuesRunCompleted));
        }

        private List<UIItemDTO> GetListValuesRun(QueryAttributePresentation argument, IProgressMonitor monitor)
        {
            // Total work is 100 units. Fetching all project areas takes 50, and each team-area
            // hierarchy fetch takes another 50.
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.AttributeFactory_FETCHING_ATTRIBUTE_VALUES, 100);
            try
            {
                //Get all the project areas
                List<ProjectAreaWorkingCopy> projectAreas;
                if (showAllProjectAreas)
                {
                    ProcessClient processClient = ProcessClient.GetInstance();
                    projectAreas = processClient.GetAllProjectAreas(projectArea.Parent, new SubProgressMonitor(monitor, 50));
                }
                else
                {
                    // Otherwise only the context project area is listed.
                    projectAreas = new List<ProjectAreaWorkingCopy>() { projectArea };
                }

                if (projectAreas != null && projectAreas.Count > 0)
                {
                    List<UIItemDTO> UIItemList = new List<UIItemDTO>();
                    foreach (ProjectAreaWorkingCopy projectArea1 in projectAreas)
                    {
                        //Project Area
                        UIItemDTO item = new UIItemDTO();
                        item.Id = projectArea1.DTO.ItemId;
                        item.Label = projectArea1.DTO.Name;
                        item.Name = projectArea1.DTO.Name;
                        // The project area row is built every time but added only when
                        // showProjectArea is set; unlike team rows, it carries Name as well as
                        // Label.
                        if (showProjectArea)
                        {
                            UIItemList.Add(item);
                        }

                        if (showTeamAreas)
                        {
                            //Team Area
                            ProcessClient processClient = ProcessClient.GetInstance();
                            List<TeamAreaWorkingCopy> teamAreas = processClient.GetTeamAreaHierarchyForProjectArea(projectArea1, new SubProgressMonitor(monitor, 50));
                            if (teamAreas != null && teamAreas.Count > 0)
                            {
                                // Six spaces for top-level teams, doubled by AddTeamArea at each
                                // deeper level.
                                String gap = "      ";
                                foreach (TeamAreaWorkingCopy teamArea in teamAreas)
                                {
                                    AddTeamArea(teamArea, gap, UIItemList);
                                }
                            }
                        }
                    }
                    return UIItemList;
                }

                // Null when no project areas came back; the completion callback then leaves the
                // list box unchanged.
                return null;
            }
            finally
            {
                ProgressMonitorUtil.Done(monitor);
            }
        }

        private void GetListValuesRunCompleted(QueryAttributePresentation argument, List<UIItemDTO> result, bool iscanceled, Exception exception)
        {
            // Cancellation leaves the UI as it is, with no error shown.
            if (iscanceled)
            {
                return;
            }
            if (exception != null)
            {
                // Fetch errors are shown to the user and traced, and no data is bound.
                ExceptionHandler.Handle(WorkItemUIResources.ERROR_TITLE, WorkItemUIResources.ERROR_FETCHING_QUERIES, exception);
                RTCTrace.Msg(TraceLevel.Warning, exception.Message);
                return;
            }

            // update UI
            try
            {
                if (result != null && result.Count > 0)
                {
                    // Binding happens only for a non-empty result; a null or empty result leaves
                    // DataContext as it was.
                    WidgetListBox.DataContext = result;
                }
            }
            catch (Exception e)
            {
                RTCTrace.Msg(TraceLevel.Warning, "ProcessAreaWidget::GetValuesAndUpdateUI: errors " + e);
            }
        }

        #region IQueryAttributeWidget members
        public String ParameterName
        {
            get
            {
                return parameterName;
            }
        }

        /// <summary>
        /// This widget reports no variables.
        /// </summary>
        public List<VariableDTO> UpdateSelectedVariables()
        {
            return null;
        }

        public List<String> UpdateSelectedValues()
        {
            // Collects the Ids of the selected rows. The cast expects every item to be a UIItemDTO
            // from the bound list. Returns null when nothing is selected.
            if (WidgetListBox.SelectedItems.Count > 0)
            {
                IList selectItems = WidgetListBox.SelectedItems;
                if (selectItems != null && selectItems.Count > 0)
                {
                    List<String> processAreaIds = new List<String>();
                    foreach (Object selectItem in selectItems)
                    {
                        processAreaIds.Add(((UIItemDTO)selectItem).Id);
                    }
                    return processAreaIds;
                }
            }

            return null;
        }
        #endregion
    }
}
