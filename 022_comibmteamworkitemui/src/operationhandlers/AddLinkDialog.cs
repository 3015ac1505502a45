/*
 * A WPF dialog with URL and comment boxes above a button panel. The action button stays disabled
 * until the URL text parses as an absolute URI, checked again on every text change. On the action
 * the trimmed values are stored in ResultURL and ResultComment before the base action runs, so the
 * caller reads them after the dialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.operationhandlers
{
    /// <summary>
    /// Asks for the URL of a link to add, and a comment shown for it. OK is enabled only for an
    /// absolute URL.
    /// </summary>
    public class AddLinkDialog : RTCDialog
    {
        private readonly TextBox urlBox = new TextBox { Margin = new Thickness(0, 4, 0, 8) };
        private readonly TextBox commentBox = new TextBox { Margin = new Thickness(0, 4, 0, 8) };
        private readonly DialogButtonPanel buttons = new DialogButtonPanel();

        public AddLinkDialog(string title)
        {
            Title = title;
            Width = 460;
            SizeToContent = SizeToContent.Height;
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = WorkItemUIResources.AddLinkDialog_URL });
            panel.Children.Add(urlBox);
            panel.Children.Add(new TextBlock { Text = WorkItemUIResources.AddLinkDialog_Comment });
            panel.Children.Add(commentBox);
            panel.Children.Add(buttons);
            Content = panel;
            buttons.SetActionHandler(this);
            // The URL box starts empty, so the action is off until something valid is typed.
            buttons.EnableActionButton = false;
            urlBox.TextChanged += delegate { buttons.EnableActionButton = IsValidUrl(urlBox.Text); };
            // Focus is set on Loaded, once the window is shown.
            Loaded += delegate { urlBox.Focus(); };
        }

        public string ResultURL { get; private set; }

        /// <summary>The comment; the URL when no comment was typed.</summary>
        public string ResultComment { get; private set; }

        public override void PerformAction()
        {
            ResultURL = urlBox.Text.Trim();
            // A comment of only spaces counts as empty, so the URL is used as the comment.
            ResultComment = string.IsNullOrEmpty(commentBox.Text.Trim()) ? ResultURL : commentBox.Text.Trim();
            base.PerformAction();
        }

        private static bool IsValidUrl(string text)
        {
            Uri uri;
            return !string.IsNullOrEmpty(text) && Uri.TryCreate(text.Trim(), UriKind.Absolute, out uri);
        }
    }
}
