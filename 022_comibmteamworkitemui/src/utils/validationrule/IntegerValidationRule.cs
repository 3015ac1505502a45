/*
 * Accepts a value only when it is a string that parses as a 32-bit integer. WPF bindings reach
 * this check through Validate, and other code through IsValid; both report the same result.
 */
using System.Windows.Controls;
using System.Globalization;
using com.ibm.team.workitem.ui.resources;
using System;

namespace com.ibm.team.workitem.ui.utils.validationrule
{
    public class IntegerValidationRule : ValidationRule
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
            if (value is String)
            {
                Int32 result;
                // TryParse uses the default integer style: "12", "-7" and " 12 " pass, while "1.5"
                // and "3000000000" fail.
                if (Int32.TryParse((String)value, out result))
                {
                    return new ValidationResult(true, null);
                }
                return new ValidationResult(false, WorkItemUIResources.IntegerValidation_Tooltip);
            }
            // Any non-string value, including null or a boxed int, fails with the same tooltip.
            return new ValidationResult(false, WorkItemUIResources.IntegerValidation_Tooltip);

        }
    }
}
