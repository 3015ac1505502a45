namespace com.ibm.team.workitem.ui.utils.validationrule {
    #region using

    using System;
    using System.Windows.Controls;
    using System.Globalization;
    using com.ibm.team.workitem.ui.resources;
    #endregion

    /// <summary>
    /// Accepts only strings that parse as a 64-bit integer, so "42" and "-7" pass while "4.2", ""
    /// and non-strings fail.
    /// </summary>
    public class LongValidationRule : ValidationRule {
        public override ValidationResult Validate(object value,
            CultureInfo cultureInfo) {
            // The culture argument is ignored, and parsing uses Int64.TryParse with the current
            // culture.
            return Validate(value);
        }

        /// <summary>
        /// Returns whether the specified value is a string
        /// that can be parsed to a long.
        /// </summary>
        public static bool IsValid(object value) {
            ValidationResult validationResult = Validate(value);
            return validationResult.IsValid;
        }

        /// <summary>
        /// Validates that the specified value is a string
        /// that can be parsed to a long.
        /// </summary>
        private static ValidationResult Validate(object value) {
            if (value is String) {
                long tmpValue;
                if (Int64.TryParse((string)value, out tmpValue)) {
                    return new ValidationResult(true, null);
                }

                return new ValidationResult(false, WorkItemUIResources.LongValidation_Tooltip);
            }

            // Null and non-string values fail with the same tooltip as an unparsable string.
            return new ValidationResult(false, WorkItemUIResources.LongValidation_Tooltip);
        }
    }
}
