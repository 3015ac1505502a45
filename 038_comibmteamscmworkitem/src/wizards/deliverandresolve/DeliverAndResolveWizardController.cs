/*
 * Drives the deliver-and-resolve wizard around one shared DeliverAndResolveWizardData that both
 * pages read and write. The first page depends on whether the change sets lack a work item. After
 * page one, the controller either creates a work item through two dialogs or uses the selection
 * page one stored. Page two is reached only when the shared data holds at least one work item;
 * otherwise the wizard returns Cancel with no next page.
 */
namespace com.ibm.team.scm.workitem.wizards.deliverandresolve
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.ui.wizards;
    using com.ibm.team.repository.client;
    using com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator;
    using com.ibm.team.workitem.ui.dialogs.workitemselection;
    using com.ibm.team.workitem.ui.utils;
    using com.ibm.team.workitem.ui.wizards.newworkitem;
    using com.ibm.team.workitem.ui.explorer.attributes;
    using com.ibm.team.workitem.query.rest.dto;

    public class DeliverAndResolveWizardController : WizardController
    {
        private DeliverAndResolveWizardData data;

        public DeliverAndResolveWizardController(DependencyObject control, string title, string repositoryUrl, string targetWorkspaceItemId, string[] changeSetItemIds, bool changeSetWithNoWorkItem)
            : base(control, title)
        {
            // The same object is handed to the base as WizardData, so the pages change exactly the
            // state this controller checks.
            this.data = new DeliverAndResolveWizardData(repositoryUrl, targetWorkspaceItemId, changeSetItemIds, changeSetWithNoWorkItem);
            WizardData = this.data;
        }

        public override Page CreateFirstPage()
        {
            // Change sets without a work item need one picked or created first, so page one comes
            // first; otherwise the wizard opens straight on page two, which then disables Back.
            if (data.ChangeSetWithNoWorkItem)
            {
                return new DeliverAndResolveWizard_Page1(Parent, DialogTitle, this, /*multiSelection=*/true);
            }
            return new DeliverAndResolveWizard_Page2(Parent, DialogTitle, this);
        }

        public override Page CreateNextPage(Page currentPage)
        {
            if (data.CreateNewWorkItem)
            {
                try
                {
                    // The list is replaced before creation, so a cancelled dialog leaves it empty
                    // and the Count check below ends the wizard with Cancel.
                    data.WorkItems = new System.Collections.Generic.List<WorkItemSummary>();
                    WorkItemSummary createdWorkItem = CreateNewWorkItem();
                    if (createdWorkItem != null)
                    {
                        data.WorkItems.Add(createdWorkItem);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.HandleException(Parent, this.DialogTitle, ResourceUtil.ERROR_WorkItemCreationFailed, e);
                    // Clearing the list, project area and create flag and returning a fresh page
                    // one lets the user try again from a clean choice instead of leaving the
                    // wizard.
                    data.WorkItems = new System.Collections.Generic.List<WorkItemSummary>();
                    data.ProjectArea = null;
                    data.CreateNewWorkItem = false;
                    return new DeliverAndResolveWizard_Page1(Parent, DialogTitle, this, /*multiSelection=*/true);
                }
            }
            if (data.WorkItems.Count > 0)
            {
                WorkItemSelector.AddToHistory(data.WorkItems);
                return new DeliverAndResolveWizard_Page2(Parent, DialogTitle, this);
            }
            OnReturn(this, new WizardReturnEventArgs(WizardResult.Cancel, data));
            return null;
        }

        /// <summary>
        /// Runs two modal dialogs: the new work item wizard picks a project area and type, then the
        /// lightweight dialog creates the item; cancelling either returns null, and a missing
        /// project area throws, which CreateNextPage catches.
        /// </summary>
        private WorkItemSummary CreateNewWorkItem()
        {
            var repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(data.RepositoryUrl);
            NewWorkItemWizardMain newWorkItemWizard = new NewWorkItemWizardMain(Parent, repository);

            WorkItemType type = null;
            newWorkItemWizard.ShowDialog();
            if (newWorkItemWizard.DialogResult ?? false)
            {
                // This replaces the project area page one stored, so the created item belongs to
                // the area chosen here.
                data.ProjectArea = newWorkItemWizard.ProjectArea;
                type = newWorkItemWizard.Type;
            }
            else
            {
                return null;
            }

            LightweightWorkItemCreationContext context = new LightweightWorkItemCreationContext(data.ProjectArea);
            if (!context.IsProjectAreaSet)
            {
                throw new Exception(ResourceUtil.LighweightWorkItemCreator_CONTEXT_PROJECTAREA_NULL);
            }
            context.WorkItemType = new UIItemDTO() { Id = type.Identifier, Label = type.DisplayName, IsArchived = false };

            LightweightWorkItemCreationDialog lightweightCreationDialog = new LightweightWorkItemCreationDialog(Parent, context);
            lightweightCreationDialog.ShowDialog();
            if (lightweightCreationDialog.DialogResult ?? false)
            {
                return lightweightCreationDialog.CreatedWorkItem;
            }
            else
            {
                return null;
            }
        }
    }
}
