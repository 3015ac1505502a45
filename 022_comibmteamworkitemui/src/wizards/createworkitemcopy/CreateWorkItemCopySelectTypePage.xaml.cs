/*
 * A wizard page that lists work item types and preselects one. The constructor fills the list from
 * TypesList, picks a starting index, and stores the chosen type in the shared data. Later user
 * selections overwrite CurrentSeletedType, which the controller's RunOperation reads when fetching
 * editor presentation details.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.process.common;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.workitem.ui.wizards.createworkitemcopy
{
    public partial class CreateWorkItemCopySelectTypePage : RTCPage
    {
        private readonly CreateWorkItemCopyWizardData data;
        /// <summary>
        /// This collection is assigned as the DataContext before it is filled, so the bindings see
        /// items as SetDatainContext adds them.
        /// </summary>
        private readonly com.ibm.team.foundation.ui.WorkerThreadObservableCollection<WorkItemType> listBoxContextList;

        internal CreateWorkItemCopySelectTypePage(CreateWorkItemCopyWizardController controller, CreateWorkItemCopyWizardData wizardData)
            : base(controller.DialogTitle, controller)
        {
            this.InitializeComponent();
            this.data = wizardData;
            this.ButtonPanel.SetNavigationHandler(this);

            // Setup the page buttons
            this.ButtonPanel.EnableNextButton = true;
            this.ButtonPanel.EnableFinishButton = true;
            this.ButtonPanel.EnableBackButton = false;
            this.listBoxContextList = new com.ibm.team.foundation.ui.WorkerThreadObservableCollection<WorkItemType>();
            this.DataContext = this.listBoxContextList;
            this.SetDatainContext(wizardData.TypesList);
            // This runs after the list is filled, so the index matches its items; -1 for a null or
            // empty list leaves nothing selected.
            int pos = this.SetWorkItemTypeAndGetIndex(wizardData.TypesList);

            this.AttributesListBox.SelectedIndex = pos;
            // The handler is subscribed only after the initial index is set, so the starting
            // choice comes from SetWorkItemTypeAndGetIndex rather than from the handler.
            this.AttributesListBox.SelectionChanged += this.OnAttributesListBoxSelectionChanged;
        }

        private void OnAttributesListBoxSelectionChanged(object sender, SelectionChangedEventArgs e) {
            WorkItemType item = this.AttributesListBox.SelectedItem as WorkItemType;
            // A cleared selection gives null, which keeps the previously chosen type.
            if (item != null)
            {
                this.data.CurrentSeletedType = item;
            }
        }

        private void SetDatainContext(System.Collections.Generic.List<WorkItemType> attributes)
        {
            // The list is cleared first, so calling this again does not duplicate entries.
            this.listBoxContextList.Clear();
            if ((attributes == null) || (attributes.Count <= 0))
            {
                return;
            }
            foreach (WorkItemType value in attributes)
            {
                this.listBoxContextList.Add(value);
            }
        }

        /// <summary>
        /// Chooses in priority order: the type matching CurrentSeletedType by Identifier, then the
        /// type with Identifier "defect", then the first type. For example, [task, defect, story]
        /// with no current type returns 1 and stores defect.
        /// </summary>
        private int SetWorkItemTypeAndGetIndex(System.Collections.Generic.List<WorkItemType> types)
        {
            if (types != null && types.Count > 0)
            {
                if (this.data.CurrentSeletedType != null)
                {
                    foreach (WorkItemType type in types)
                    {
                        if (type.Identifier.Equals(this.data.CurrentSeletedType.Identifier))
                        {
                            // This returns the index without replacing CurrentSeletedType, so the
                            // data keeps its own instance.
                            return types.IndexOf(type);
                        }
                    }
                }
 
                foreach (WorkItemType type in types) {
                    if (type.Identifier.Equals("defect"))
                    {
                        this.data.CurrentSeletedType = type;
                        return types.IndexOf(type);
                    }
                }
                // This is the fallback when neither the current type nor "defect" is in the list.
                this.data.CurrentSeletedType = types[0];
                return 0;
            } else {
                // CurrentSeletedType is left unchanged here and may still be null.
                return -1;
            }
        }

        /// <summary>
        /// The Finish button was selected so return to the calling routine to process the save
        /// </summary>
        public override void Finish()
        {
            // Any type chosen on this page is already in the shared data, so Finish only passes
            // that data back to the controller.
            this.data.IsFinished = true;
            WizardReturnEventArgs returnEventArgs = new WizardReturnEventArgs(WizardResult.Finish, this.data);
            this.Controller.OnReturn(this, returnEventArgs);
        }
    }

}
