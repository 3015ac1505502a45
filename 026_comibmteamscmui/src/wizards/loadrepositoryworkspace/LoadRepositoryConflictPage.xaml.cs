/*
 * Shows a list of load problems in a dialog and records whether the user accepted them. The
 * constructor binds the list, and when OK is not allowed it swaps in problem-only wording and
 * hides the OK button. Each button handler sets Result before it closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.wizards.loadrepositoryworkspace
{
    /// <summary>
    /// Interaction logic for LoadRepositoryConflictPage.xaml
    /// </summary>
    public partial class LoadRepositoryConflictPage
    {
        public bool Result { get; private set; }

        public LoadRepositoryConflictPage(DependencyObject parent, List<LoadProblem> problems, bool canPressOk)
        {
            com.ibm.team.foundation.ui.wpf.WPFUtil.ParentToWin32Window(parent, this);
            InitializeComponent();

            // The caller's list is bound as it is, so the dialog shows exactly the problems it was
            // given.
            OverWriteContent._List.ItemsSource = problems;

            if (!canPressOk)
            {
                OverWriteContent._Title.Content = SCMUILibraryResources.LoadRepositoryConflictPage_problem_dialog_title;
                OverWriteContent._Description.Content = SCMUILibraryResources.LoadRepositoryConflictPage_problem_dialog_description;
                // Hidden rather than Collapsed keeps the button's space in the layout, so only
                // Cancel can be pressed.
                _Button_Ok.Visibility = Visibility.Hidden;
            }
        }

        private void OnClickCancelButton(Object sender, RoutedEventArgs a)
        {
            // Result stays false unless the finish handler runs, so closing the window any other
            // way also reads as a refusal.
            Result = false;
            this.Close();
        }

        private void OnClickFinishButton(Object sender, RoutedEventArgs a)
        {
            Result = true;
            this.Close();
        }
    }
}
