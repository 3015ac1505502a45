/*
 * Shows a modal window with a title, message and description, and reports which button closed it:
 * each click handler stores OK or Cancel in Result before closing, and ShowInfoDialog returns
 * Result once ShowDialog unblocks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using com.ibm.team.foundation.ui.wpf;

namespace com.ibm.team.foundation.ui.dialogs
{
    public partial class DetailedInfoDisplayDialog : Window
    {
        public MessageBoxResult Result { get; set; }

        public DetailedInfoDisplayDialog(DependencyObject parent, String title, String message, String description)
        {
            InitializeComponent();
            Title = title;
            _message.Text = message;
            _description.Text = description;
            WPFUtil.ParentToWin32Window(parent, this);
        }

        public MessageBoxResult ShowInfoDialog()
        {
            ShowDialog();
            // If the window is closed any other way, Result keeps its default value,
            // MessageBoxResult.None.
            return Result;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            Close();
        }
    }
}
