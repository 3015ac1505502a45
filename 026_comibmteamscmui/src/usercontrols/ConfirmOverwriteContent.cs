using System.Windows;
using System.Windows.Controls;

namespace com.ibm.team.scm.ui.usercontrols
{
    /// <summary>
    /// The body of the load wizard's conflict pages: a title, a description and the list of
    /// what would be overwritten.
    /// </summary>
    public class ConfirmOverwriteContent : UserControl
    {
        public readonly Label _Title = new Label { FontWeight = FontWeights.Bold };
        public readonly Label _Description = new Label();
        public readonly ListBox _List = new ListBox { MinHeight = 120 };

        public ConfirmOverwriteContent()
        {
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(_Title, Dock.Top);
            DockPanel.SetDock(_Description, Dock.Top);
            panel.Children.Add(_Title);
            panel.Children.Add(_Description);
            panel.Children.Add(_List);
            Content = panel;
        }
    }
}
