/*
 * Builds a small tag-editing window: a stack panel holds a text box filled with the current tags
 * and a button panel that SetActionHandler ties to this dialog, and GetTag reads the box once the
 * dialog closes.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.build.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;

namespace com.ibm.team.scm.build.ui
{
    /// <summary>
    /// Asks for the tags of a build result, starting from its current tags; after OK, GetTag gives
    /// the text entered, trimmed.
    /// </summary>
    public class SelectBuildTag : RTCDialog
    {
        private readonly TextBox tagBox = new TextBox { Margin = new Thickness(0, 4, 0, 8) };
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();

        public SelectBuildTag(DependencyObject parent, string tags)
            : base(parent)
        {
            Title = BuildUIResourceUtil.TagBuildResult_Menu;
            Width = 360;
            SizeToContent = SizeToContent.Height;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(tagBox);
            panel.Children.Add(buttons);
            Content = panel;
            // A null tags value starts the box empty.
            tagBox.Text = tags ?? string.Empty;
            buttons.SetActionHandler(this);
            // Focus and selection wait for Loaded, when the window is shown, so typing at once
            // replaces all the current tags.
            Loaded += delegate { tagBox.Focus(); tagBox.SelectAll(); };
        }

        public string GetTag()
        {
            // For example, "  nightly " gives "nightly", and a box of only spaces gives an empty
            // string.
            return tagBox.Text.Trim();
        }
    }
}
