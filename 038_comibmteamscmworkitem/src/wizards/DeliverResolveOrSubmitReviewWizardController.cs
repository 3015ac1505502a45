/*
 * Runs a two-page wizard for change sets and their work items. The wizard keeps its state in one
 * data object, which the pages and this controller share. If a change set has no work item, the
 * wizard opens on the page where work items are picked or created; otherwise it starts on the
 * second page. Moving forward first creates a new work item through two modal dialogs when the
 * data asks for one. The wizard then moves to the second page when any work items are held and
 * reports a cancelled result otherwise.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.repository.client;
using com.ibm.team.scm.client;
using com.ibm.team.workitem.ui;

using com.ibm.team.repository.common;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.workitem.ui.wizards.newworkitem;
using com.ibm.team.workitem.ui.dialogs.lightweightworkitemcreator;

using Ids = com.ibm.team.workitem.query.rest.dto;
using com.ibm.team.workitem.ui.dialogs.workitemselection;

namespace com.ibm.team.scm.workitem.wizards
{
    /// <summary>
    /// Wizard controller for the Resolve work item(s) wizard.
    /// </summary>
    public class DeliverResolveOrSubmitReviewWizardController : WizardController
    {
        /// <summary>
        /// The same object is also set as WizardData, so the pages and the controller read and
        /// write one shared state.
        /// </summary>
        private DeliverResolveOrSubmitReviewWizardData data;

        public DeliverResolveOrSubmitReviewWizardController(Boolean forDeliver,
                                     DependencyObject control,
                                     String title,
                                     String repositoryUrl,
                                     String targetWorkspaceItemId,
                                     String[] changeSetItemIds, Boolean changeSetWithNoWorkItem)
            : base(control, title)
        {
           
            // changeSetWithNoWorkItem is kept on the data and chooses the first page below.
            data = new DeliverResolveOrSubmitReviewWizardData(forDeliver, repositoryUrl, targetWorkspaceItemId, changeSetItemIds, changeSetWithNoWorkItem);
            WizardData = data;
        }

        public override Page CreateFirstPage()
        {
            // Create select work item page as first page 
            if (data.ChangeSetWithNoWorkItem)
            {
                return new DeliverResolveOrSubmitReviewWizard_Page1(Parent, DialogTitle, this, true);
            }

            return new DeliverResolveOrSubmitReviewWizard_Page2(Parent, DialogTitle, this);

        }

        public override Page CreateNextPage(Page currentPage)

        {
            // When a new work item is requested, the work items chosen before are replaced by the
            // newly created one.
            if (data.CreateNewWorkItem)
            {
                try
                {
                    // The list is emptied before creation, so a cancelled dialog leaves it empty
                    // and leads to the cancel branch below.
                    data.WorkItems = new List<com.ibm.team.workitem.ui.explorer.attributes.WorkItemSummary>();
                    var newWorkItem = CreateNewWorkItem();
                    if (newWorkItem != null)
                    {
                        data.WorkItems.Add(newWorkItem);
                    }

                }

                catch (Exception e)
                {
                    // On failure the data is reset: empty list, no project area, no creation
                    // request. The first page is shown again so the user can choose again instead
                    // of the wizard ending.
                    foundation.ui.ExceptionHandler.HandleException(Parent, DialogTitle, com.ibm.team.workitem.ui.utils.ResourceUtil.ERROR_WorkItemCreationFailed, e);
                    data.WorkItems = new List<com.ibm.team.workitem.ui.explorer.attributes.WorkItemSummary>();
                    data.ProjectArea = null;
                    data.CreateNewWorkItem = false;
                    return new DeliverResolveOrSubmitReviewWizard_Page1(Parent, DialogTitle, this, true);
                }

            }
            

            // Zero work items, for example after either creation dialog was cancelled, ends the
            // wizard.
            if (data.WorkItems.Count > 0)
            {
                // add selected work item(s) to history
              

                WorkItemSelector.AddToHistory(data.WorkItems);

                return new DeliverResolveOrSubmitReviewWizard_Page2(Parent, DialogTitle, this);

            }

            else
            {
                
                // The wizard reports Cancelled with the current data, and the null return means
                // there is no next page.
                base.OnReturn(this, new WizardReturnEventArgs(WizardResult.Cancelled, data));
                return null;
            }
        }





        /// <summary>
        /// Returns null if either dialog is cancelled and throws if the creation context has no
        /// project area; CreateNextPage catches that exception.
        /// </summary>
        private com.ibm.team.workitem.ui.explorer.attributes.WorkItemSummary CreateNewWorkItem()
        {
            // get team repository instance
            ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(data.RepositoryUrl);

            // determine work item type presentation name
            NewWorkItemWizardMain npw = new NewWorkItemWizardMain(Parent, teamRepository);

            com.ibm.team.workitem.ui.explorer.attributes.WorkItemType selectedType = null;
            WPFUtil.ShowModalDialog(npw);
            // DialogResult is a nullable Boolean, so only an explicit true counts as accepted.
            if (npw.DialogResult == true)
            {
                // The project area is stored on the shared data before the second dialog, so it
                // stays set even if that dialog is cancelled.
                data.ProjectArea = npw.ProjectArea;
                selectedType = npw.Type;
            }
            else
            {
                return (null);
            }

            // create lightweight work item creation context
            LightweightWorkItemCreationContext context = new LightweightWorkItemCreationContext(data.ProjectArea);

            // check if project has been set correctly
            if (!context.IsProjectAreaSet)
            {
                // The message is the one CreateNextPage shows through the exception handler before
                // it returns to the first page.
                throw new Exception(com.ibm.team.workitem.ui.utils.ResourceUtil.LighweightWorkItemCreator_CONTEXT_PROJECTAREA_NULL);
            }

            // set work item type
            context.WorkItemType = new Ids.UIItemDTO()
            {
                Id = selectedType.Identifier,
                Label = selectedType.DisplayName,
                IsArchived = false
            };

            // open lightweight work item creation dialog
            LightweightWorkItemCreationDialog dialog = new LightweightWorkItemCreationDialog(Parent, context);

            // show dialog
            WPFUtil.ShowModalDialog(dialog);

            // Only an accepted dialog returns its created work item; anything else gives null.
            if (dialog.DialogResult == true)
            {
                return dialog.CreatedWorkItem;
            }

            return null;

        }



    }
}
