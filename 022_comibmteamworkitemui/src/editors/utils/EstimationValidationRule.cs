/*
 * Validates estimate input: the WPF binding override and the static IsValid share one private
 * check that accepts empty strings or integer text.
 */
using System.Globalization;
using System.Windows.Controls;
using com.ibm.team.workitem.ui.resources;

namespace com.ibm.team.workitem.ui.editors.utils
{
    public class EstimationValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            return Validate(value);
        }

        public static bool IsValid(object value)
        {
            ValidationResult result = Validate(value);
            return result.IsValid;
        }

        private static ValidationResult Validate(object value)
        {
            if (value is string)
            {
                // Empty text passes; null is not a string, so it fails below.
                if (string.IsNullOrEmpty(value as string))
                {
                    return new ValidationResult(true, null);
                }
                int val;
                // Uses the current culture, not cultureInfo: "12" passes, while "1.5" or an
                // overflowing "99999999999" fails.
                bool isValid = int.TryParse(value as string, out val);
                if (isValid)
                {
                    return new ValidationResult(true, null);
                }
            }
            // Reached for non-strings and unparsable text.
            return new ValidationResult(false, WorkItemUIResources.EstimateDuration_ValidationMessage);
        }
    }
}
