using System.Windows.Controls;
using System.Windows;

namespace com.ibm.team.build.ui
{
    public partial class BuildPropertyControl : UserControl
    {

        // Indicates whether edit part of build property container control should be shown and enabled for user
        public void SetEditValueButtonVisibility(Visibility visibility, bool isEnabled)
        {
            // Visibility and enabled state are set together so a hidden button is never left
            // clickable.
            editValueBtn.IsEnabled = isEnabled;
            editValueBtn.Visibility = visibility;
        }

        // Gets registered with the dialog window button, indicating that button was clicked
        public void SetEditValueButtonActionHandler(RoutedEventHandler editValueBtnClick)
        {
            // Handlers accumulate: each call adds another one, so calling twice runs both on a
            // click.
            editValueBtn.Click += editValueBtnClick;
        }

        public BuildPropertyControl()
        {
            // Collapsed by default; a caller must opt in to show the edit button.
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            SetEditValueButtonVisibility(Visibility.Collapsed, false);
        }
    }
}
