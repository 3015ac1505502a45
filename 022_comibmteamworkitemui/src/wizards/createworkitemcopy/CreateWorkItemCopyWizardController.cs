using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.workitem.ui.resources;
using com.ibm.team.repository.common;
using com.ibm.team.process.common;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.utils;
using com.ibm.team.workitem.common.model;
using com.ibm.team.RTC.NET.diagnostic;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.workitem.ui.editors.presentation;

namespace com.ibm.team.workitem.ui.wizards.createworkitemcopy
{
    public class CreateWorkItemCopyWizardController : WizardControllerWithOperationRunner
    {
        private readonly CreateWorkItemCopyWizardData copyWizardData;

        internal CreateWorkItemCopyWizardController(DependencyObject parent, String dialogTitle,
            CreateWorkItemCopyWizardData data)
            : base(parent, dialogTitle)
        {
            this.copyWizardData = data;
            this.WizardData = this.copyWizardData;
        }

        /// <summary>
        /// Create the first page of the wizard.
        /// </summary>
        /// <returns>The first page of the wizard to be displayed.</returns>
        public override Page CreateFirstPage()
        {
            // The wizard opens on the attribute page; the type page is reached only through Back.
            return new CreateWorkItemCopySelectAttributesPage(this, this.WizardData as CreateWorkItemCopyWizardData);
        }

        /// <summary>
        /// Create the next page of the wizard.
        /// </summary>
        /// <param name="currentPage">The current page of the wizard.</param>
        /// <returns>The next page to be displayed or null.</returns>
        public override Page CreateNextPage(Page currentPage)
        {
            // Only the type page has a next page; any other page returns null.
            if (currentPage is CreateWorkItemCopySelectTypePage)
            {
                return new CreateWorkItemCopySelectAttributesPage(this, this.WizardData as CreateWorkItemCopyWizardData);
            }

            return null;
        }

        /// <summary>
        /// Called when the specified result is reached.
        /// </summary>
        /// <param name="sender">Object that represents the user interface (UI) element that raised the event.</param>
        /// <param name="e">The <see cref="WizardReturnEventArgs"/> instance containing
        /// the event data.</param>
        public override void OnReturn(object sender, WizardReturnEventArgs e)
        {
            // IsFinished is recomputed from the result, so a non-Finish return clears any value a
            // page had set.
            copyWizardData.IsFinished = (e.Result == WizardResult.Finish);
            base.OnReturn(sender, e);
        }

        internal CreateWorkItemCopyWizardData ConfigurationData
        {
            get { return this.copyWizardData; }
        }

        protected override object RunOperation(object arg, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, WorkItemUIResources.TeamDashboard_RetrievingDataProgressMessage, 12);

            try
            {
                // CurrentSeletedType is dereferenced without a null check, so a type must already
                // be chosen before this runs.
                if (this.copyWizardData.ProjectArea != null 
                    && !string.IsNullOrEmpty(this.copyWizardData.CurrentSeletedType.Identifier))
                {
                    // The sub monitor gets 10 of the 12 units; the remaining 2 are only closed by
                    // Done.
                    WorkItemEditorPresentation.DefaultInstance.FetchEditorPresentationDetailsFromServer(this.copyWizardData.ProjectArea, this.copyWizardData.CurrentSeletedType.Identifier, false, new SubProgressMonitor(monitor, 10));
                }
            } finally
            {
                monitor.Done();
            }
            return null;
        }
    }

    /// <summary>
    /// Container class for information used controller and user control
    /// to complete a create work item copy operation.
    /// </summary>
    class CreateWorkItemCopyWizardData
    {
        public ProjectAreaWorkingCopy ProjectArea { get; set; }
        public List<AttributeListItem> Attributes { get; set; }
        public WorkItemType CurrentSeletedType { get; set; }
        public List<WorkItemType> TypesList { get; set; }
        public bool IsFinished { get; set; }
    }
}
