using System;
using System.Collections.Generic;
using com.ibm.team.foundation.ui;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;
using com.ibm.team.scm.ui.wizards.addcomponent;

namespace com.ibm.team.scm.ui.wizards.selectionwizard
{
    /// <summary>
    /// What the pages of a selection wizard (such as adding a component to a workspace) share:
    /// the workspace it works on, the source the user chose (a baseline, another workspace or
    /// stream, or a snapshot), the lists the pages show and what is selected in them.
    /// </summary>
    public class SelectionWizardData
    {
        public string summary_page_1;
        public string title;

        public SelectionWizardData(ITeamRepository repository, com.ibm.team.scm.Workspace workspace, string eventsKey)
        {
            Repository = repository;
            this.eventsKey = eventsKey;
            if (workspace != null)
            {
                Workspace = new BasicWorkspaceDetails(workspace.ItemId, repository == null ? null : repository.ConnectionInfo.RepositoryURI,
                    workspace.Name, workspace.Stream, null);
            }
            WorkspaceStreamPickerData = new WorkspaceStreamPickerDataContext(repository);
            AllBaselinesForComponent = new WorkerThreadObservableCollection<ListBox_BaselineItem>();
            AllComponentsForBaseline = new WorkerThreadObservableCollection<itemssources.ListBox_ComponentWithOwnerItem>();
            AllComponentsFromWS = new WorkerThreadObservableCollection<addcomponent.ListBox_ComponentDetailItem>();
            AllSnapshotsFromWS = new WorkerThreadObservableCollection<ListBox_BaselineSetItem>();
            SelectedComponents = new List<ComponentWorkingCopy>();
            BaselinedComponentsFromSelectedSnapshot = new List<BaselinedComponent>();
        }

        public ITeamRepository Repository { get; private set; }

        /// <summary>The workspace or stream that the wizard adds to.</summary>
        public BasicWorkspaceDetails Workspace { get; private set; }

        /// <summary>Names the editor that started the wizard, so that only it takes the result.</summary>
        public string eventsKey;

        /// <summary>True when the wizard runs for an editor: the editor applies the result.</summary>
        public bool EditorContext { get; set; }

        public bool ReplaceComponent { get; set; }

        public ComponentWorkingCopy ComponentToReplace { get; set; }

        public bool SelectBaselineAsSource { get; set; }

        public bool SelectBaselineSetAsSource { get; set; }

        public bool SelectContributedAsSource { get; set; }

        public WorkspaceStreamPickerDataContext WorkspaceStreamPickerData { get; private set; }

        public WorkerThreadObservableCollection<ListBox_BaselineItem> AllBaselinesForComponent { get; private set; }

        public WorkerThreadObservableCollection<itemssources.ListBox_ComponentWithOwnerItem> AllComponentsForBaseline { get; private set; }

        public WorkerThreadObservableCollection<addcomponent.ListBox_ComponentDetailItem> AllComponentsFromWS { get; private set; }

        public WorkerThreadObservableCollection<ListBox_BaselineSetItem> AllSnapshotsFromWS { get; private set; }

        public itemssources.ListBox_ComponentWithOwnerItem SelectedComponentForBaseline { get; set; }

        public ListBox_BaselineItem SelectedBaseline { get; set; }

        public ListBox_BaselineSetItem SelectedBaselineSet { get; set; }

        public BasicWorkspaceDetails SelectedWorkspace { get; set; }

        public List<ComponentWorkingCopy> SelectedComponents { get; private set; }

        public List<BaselinedComponent> BaselinedComponentsFromSelectedSnapshot { get; private set; }
    }
}
