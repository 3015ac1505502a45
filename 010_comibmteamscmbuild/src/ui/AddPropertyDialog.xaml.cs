/*
 * Dialog for entering a new build property's name, value and description. OK stays disabled until
 * both name and value hold text, and once the dialog is accepted GetAddedProperty packages the
 * three fields as BuildPropertyData marked ADD.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.build.client.wrappers;
using com.ibm.team.foundation.ui.wpf;


namespace com.ibm.team.scm.build.ui
{
    public partial class AddBuildProperty : Window
    {
       public AddBuildProperty(DependencyObject parent)
        {
            InitializeComponent();

            WPFUtil.ParentToWin32Window(parent, this);         
            // Starts disabled because both fields begin empty and TextChanged has not fired yet to
            // run the check.
            okButton.IsEnabled = false;
            FocusManager.SetFocusedElement(this, buildPropertyCtrl.propNameText);
            buildPropertyCtrl.propNameText.TextChanged += new System.Windows.Controls.TextChangedEventHandler(Text_TextChanged);
            buildPropertyCtrl.propValueText.TextChanged += new System.Windows.Controls.TextChangedEventHandler(Text_TextChanged);
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a window shown with ShowDialog and makes that
            // call return true.
            DialogResult = true;
        }

        public BuildPropertyData GetAddedProperty()
        {
            BuildPropertyData dataValue = new BuildPropertyData(buildPropertyCtrl.propNameText.Text, buildPropertyCtrl.propValueText.Text, buildPropertyCtrl.propDescriptionText.Text);
            dataValue.Status = BuildPropertyStatus.ADD;
            return dataValue;
        }

        private void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Description is optional, and whitespace-only text counts as filled because only null
            // or empty strings are rejected.
            okButton.IsEnabled = !string.IsNullOrEmpty(buildPropertyCtrl.propNameText.Text) && !string.IsNullOrEmpty(buildPropertyCtrl.propValueText.Text);
        }

      
    }
}
