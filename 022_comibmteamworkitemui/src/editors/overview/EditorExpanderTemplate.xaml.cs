/*
 * Code-behind for a WPF user control whose whole layout is defined in XAML. The constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Control = System.Windows.Controls.Control;
using Panel = System.Windows.Controls.Panel;
using TextBox = System.Windows.Controls.TextBox;

namespace com.ibm.team.workitem.ui.editors.overview
{
    /// <summary>
    /// Interaction logic for EditorExpanderTemplate.xaml
    /// </summary>
    public partial class EditorExpanderTemplate : UserControl
    {

        public EditorExpanderTemplate()
        {
            this.InitializeComponent();
        }
    }
}
