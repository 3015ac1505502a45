using System;
using System.Globalization;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.resources;

namespace com.ibm.team.foundation.ui.validationrules
{
    /// <summary>
    /// Accepts a text that is a whole number, and with CheckForPositiveNumber only one of at
    /// least 1. A rejected text gets ErrorMessage.
    /// </summary>
    public class IntegerValidationRule : ValidationRule
    {
        public IntegerValidationRule()
        {
            ErrorMessage = UiUtilsResources.Integer_Required_Message;
        }

        public string ErrorMessage { get; set; }

        public bool CheckForPositiveNumber { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int number;
            string text = value == null ? null : value.ToString().Trim();
            if (!Int32.TryParse(text, NumberStyles.Integer, cultureInfo, out number) || (CheckForPositiveNumber && number < 1))
            {
                return new ValidationResult(false, ErrorMessage);
            }
            return ValidationResult.ValidResult;
        }
    }
}
