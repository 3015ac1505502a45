using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.teamcentral {
    /**
     * Content of the section "my work" for team central.
     */
    public partial class MyWorkSection : UserControl {

        public MyWorkSection() {
            // Builds the visual tree from the paired XAML; child elements are null before this
            // runs.
            InitializeComponent();
        }

    }
}
