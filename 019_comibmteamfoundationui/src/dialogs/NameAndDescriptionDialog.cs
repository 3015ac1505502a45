using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.usercontrols;

namespace com.ibm.team.foundation.ui.dialogs
{
    /// <summary>
    /// Asks for a name (which must not be empty) and a description. Result is the name, or null
    /// when the dialog was cancelled.
    /// </summary>
    public class NameAndDescriptionDialog : RTCDialog
    {
        private readonly TextBox name;
        private readonly TextBox description;
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();

        public NameAndDescriptionDialog(DependencyObject parent, string title, string message, string defaultName)
            : base(parent)
        {
            Title = title;
            Width = 420;
            SizeToContent = SizeToContent.Height;
            name = new TextBox { Text = defaultName ?? String.Empty, Margin = new Thickness(0, 4, 0, 8) };
            description = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 80, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(0, 4, 0, 0) };
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(name);
            panel.Children.Add(new TextBlock { Text = resources.UiUtilsResources.Description_Label });
            panel.Children.Add(description);
            panel.Children.Add(buttons);
            Content = panel;
            buttons.SetActionHandler(this);
            buttons.EnableActionButton = name.Text.Trim().Length > 0;
            name.TextChanged += delegate { buttons.EnableActionButton = name.Text.Trim().Length > 0; };
            Loaded += delegate { name.Focus(); name.SelectAll(); };
        }

        public string Result { get; private set; }

        public string Description { get; private set; }

        public override void PerformAction()
        {
            Result = name.Text.Trim();
            Description = description.Text;
            base.PerformAction();
        }
    }
}
