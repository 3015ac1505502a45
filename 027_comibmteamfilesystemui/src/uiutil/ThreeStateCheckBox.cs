/*
 * Check box that displays an indeterminate state when one is set in code, but user toggles only
 * alternate between checked and unchecked.
 */
using System.Windows.Controls;

namespace com.ibm.team.filesystem.ui.uiutil
{
    public class ThreeStateCheckBox : CheckBox
    {
        public ThreeStateCheckBox()
        {
            IsThreeState = true;
        }

        protected override void OnClick()
        {
            base.OnClick();
        }

        /// <summary>
        /// Indeterminate (null) becomes unchecked, so a click never leads back to the third state.
        /// </summary>
        protected override void OnToggle()
        {
            if (IsChecked == true)
                IsChecked = false;
            else if (IsChecked == false)
                IsChecked = true;
            else
                IsChecked = false;
        }
    }
}
