/*
 * Second page of the template wizard, handling a template's attribute variables: it reveals the
 * Filed Against and Planned For fields only for the "category" and "target" variables the template
 * declares. Values are chosen in modal picker dialogs fed by the lists the first page stored in
 * the wizard data, and the picks are written back to that data. Going back clears the picks;
 * Finish returns the data to the controller.
 */
using System.Windows;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.foundation.ui.wizards;
using com.ibm.team.workitem.ui.dialogs.categorypicker;
using com.ibm.team.workitem.ui.dialogs.iterationpicker;
using com.ibm.team.workitem.ui.usercontrols;
using com.ibm.team.workitem.ui.wizards.workitemtemplate;

namespace com.ibm.team.workitem.ui.dialogs.workitemtemplate
{
    /// <summary>
    /// Interaction logic for WorkItemTemplateSelectionPage2.xaml
    /// </summary>
    public partial class WorkItemTemplateSelectionPage2 : RTCPage
    {
        private readonly CreateWorkItemFromTemplateWizardData data;
       
        public WorkItemTemplateSelectionPage2(CreateWorkItemFromTemplateWizardController controller, CreateWorkItemFromTemplateWizardData wizardData)
            : base(controller)
        {
            InitializeComponent();
            data = wizardData;
            InitializeVariables();
            ButtonPanel.SetNavigationHandler(this);
        }

        private void InitializeVariables()
        {
            // With no template or no variables the method returns early and leaves the buttons in
            // their initial state.
            if (data.TemplateDto != null && data.TemplateDto.AttributeVariables != null)
            {
                com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg(System.Diagnostics.TraceLevel.Verbose, "Initializing variabels in WorkItemTemplateSelectionPage2");
                var variables = data.TemplateDto.AttributeVariables;
                foreach (var variable in variables)
                {
                    // Equals is an exact, case-sensitive match against the same keys the first
                    // page used to load the category and target lists; variables with any other id
                    // reveal nothing.
                    if (variable.Id.Equals("category"))
                        FiledAgainstGrid.Visibility = Visibility.Visible;

                    if (variable.Id.Equals("target"))
                        PlannedForGrid.Visibility = Visibility.Visible;
                }
            }
            else
                return;
            // Back and Finish are enabled even if no variable matched either field.
            ButtonPanel.EnableBackButton = true;            
            ButtonPanel.EnableFinishButton = true;            
        }

        private void OnBrowsePlannedForClick(object sender, RoutedEventArgs e)
        {
            IterationPickerDialog iterationPickerDialog = new IterationPickerDialog(this, data.TargetList);
            WPFUtil.ShowModalDialog(iterationPickerDialog);
            bool? dialogResult = iterationPickerDialog.DialogResult;
            // If the dialog is cancelled or nothing was picked, the previous text and data value
            // are left untouched.
            if (dialogResult.HasValue && dialogResult.Value && iterationPickerDialog.SelectedIteration != null)
            {
                TextBoxPlannedFor.Text = iterationPickerDialog.SelectedIteration.Label;
                data.SelectedIteration = iterationPickerDialog.SelectedIteration;
            }
        }

        private void OnBrowseFiledAgainstClick(object sender, RoutedEventArgs e)
        {
            CategoryPickerDialog categoryPickerDialog = new CategoryPickerDialog(this, data.CategoryList);
            WPFUtil.ShowModalDialog(categoryPickerDialog);
            bool? dialogResult = categoryPickerDialog.DialogResult;
            if (dialogResult.HasValue && dialogResult.Value && categoryPickerDialog.SelectedCategory != null)
            {
                data.SelectedCategory = categoryPickerDialog.SelectedCategory;
                TextBoxFiledAgainst.Text = categoryPickerDialog.SelectedCategory.Label;
            }

        }
        
        public override void GoBack()
        {
            // Clearing both picks means choices made for one template are not kept if the user
            // returns to the first page and picks another.
            data.SelectedCategory = null;
            data.SelectedIteration = null;
            base.GoBack();
        }

        public override void Finish()
        {
            Controller.OnReturn(this, new WizardReturnEventArgs(WizardResult.FINISHED, data));
        }
    }
}
