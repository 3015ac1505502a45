using System;
using System.Globalization;
using com.ibm.team.foundation.ui.validationrules;

namespace com.ibm.team.scm.ui.preferences.ui
{
    /// <summary>
    /// Accepts a whole number of at least 1, such as the most changes a change set may show.
    /// </summary>
    public class PosIntValidationRule : IntegerValidationRule
    {
        public PosIntValidationRule()
        {
            CheckForPositiveNumber = true;
        }

        /// <summary>
        /// Reads the number from the text; false (and value 0) when it is no whole number of at
        /// least 1.
        /// </summary>
        public static bool ReadIntegerValue(string text, out int value)
        {
            if (Int32.TryParse(text == null ? null : text.Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out value) && value > 0)
            {
                return true;
            }
            value = 0;
            return false;
        }
    }
}
