using System;
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.build.common.model;

namespace com.ibm.team.build.ui {
    /// <summary>
    /// UI to enable to user to input hidden property value
    /// </summary>
    public partial class InputHiddenPropValue : Window {
        public InputHiddenPropValue() {
            InitializeComponent();
        }

        /// <summary>
        /// Get hidden value from the password box
        /// </summary>
        /// <returns>The hidden value.</returns>
        public String GetHiddenPropertyValue()
        {
			// PasswordBox exposes its text only through Password, which is not bindable, so
			// callers read it here after ShowDialog.
			return HiddenPropValue.Password;
        }

        /// <summary>
        /// Setting DialogResult closes the window and makes ShowDialog return true. Cancel needs no
        /// handler, since IsCancel closes it with false.
        /// </summary>
        void okButton_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }
    }
}
