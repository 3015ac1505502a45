/*
 * Drives a selection wizard for adding components to a repository workspace on top of
 * SelectionWizardController. It shares an AddComponentWizardData with the base, created from the
 * repository, the workspace and an events key. It picks the next page from the current page and
 * the source choices stored in that data. Before the operation runs, it can reload baselined
 * components from the selected snapshot and then checks permission to replace components.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using com.ibm.team.foundation.core.operationrunner;

using com.ibm.team.repository.common;

using com.ibm.team.scm;
using com.ibm.team.scm.Service;
using com.ibm.team.scm.Service.dtos;

using com.ibm.team.scm.common.dto;

using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards.addcomponent;
using com.ibm.team.scm.ui.wizards.selectionwizard;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.operations;
using com.ibm.team.scm.common.@internal.operations;
using System.Collections.Generic;
using com.ibm.team.repository.common.model;
using com.ibm.team.repository.common.web;

namespace com.ibm.team.scm.ui.wizards
{
    public class AddComponentWizardController : SelectionWizardController
    {
        AddComponentWizardData data;

        public AddComponentWizardController(DependencyObject parent, ITeamRepository repository, Workspace workspace, List<String> existingComponentIds, String eventsKey)
            : base(parent, existingComponentIds, new AddComponentWizardData(repository, workspace, eventsKey))
        {
            // Keeps a typed reference to the base controller's data so that wizard-specific
            // choices can be read without repeated casts.
            data = base.data as AddComponentWizardData;
        }

        /// <summary>
        /// Page flow: Page1 goes to 2_1 when a baseline is the source, otherwise to 2_2. Page 2_1
        /// always goes to 2_1_1. Page 2_2 goes to 2_2_2 for a baseline set, otherwise to 2_2_1. Any
        /// other page, including those last ones, returns null.
        /// </summary>
        public override Page CreateNextPage(Page currentPage)
        {
            if (currentPage is SelectionWizard_Page1)
            {
                if (data.SelectBaselineAsSource)
                {
                    return new SelectionWizard_Page2_1(this);
                }
                else
                {
                    return new SelectionWizard_Page2_2(this);
                }
            }
            else if (currentPage is SelectionWizard_Page2_1)
            {
                return new SelectionWizard_Page2_1_1(this);
            }
            else if (currentPage is SelectionWizard_Page2_2)
            {
                if (data.SelectBaselineSetAsSource)
                {
                    return new SelectionWizard_Page2_2_2(this);
                }
                else
                {
                    return new SelectionWizard_Page2_2_1(this);
                }
            }

            return null;
        }

        /// <summary>
        /// The parameter data hides the field. Progress totals 100: 10 at the start, 40 for the
        /// snapshot, 40 for the permission check, and 10 in finally. Without a baseline-set source
        /// only 60 units are reported before Done. The result is the permission check's value.
        /// </summary>
        internal override bool RunBeforeOperation(SelectionWizardData data, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, SCMUILibraryResources.ADD_COMPONENTS_MESSAGE, 100);
            try
            {
                monitor.Worked(10);
                if (data.SelectBaselineSetAsSource)
                {
                    // Clearing the list first keeps repeated runs from adding the same snapshot
                    // components twice.
                    data.BaselinedComponentsFromSelectedSnapshot.Clear();
                    data.BaselinedComponentsFromSelectedSnapshot.AddRange(GetBaselinedComponentsFromSnapshot(new SubProgressMonitor(monitor, 40)));
                }

                return CheckPermissionForReplaceComponents(new SubProgressMonitor(monitor, 40));
            }
            finally
            {
                // Runs in finally so the monitor is completed even when loading or the permission
                // check throws.
                monitor.Worked(10);
                monitor.Done();
            }
        }
    }
}
