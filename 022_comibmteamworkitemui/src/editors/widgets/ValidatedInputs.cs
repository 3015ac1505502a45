using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using com.ibm.team.foundation.ui.dialogs.validation;

namespace com.ibm.team.workitem.ui.editors.widgets
{
    /// <summary>
    /// A text value checked against the regular expression of a process validator; the message
    /// is the error shown when it does not match (an empty value always passes).
    /// </summary>
    public class RegexTextInput : IValidateableInput, IDataErrorInfo
    {
        private const string VALUE_COLUMN = "Value";
        private readonly Regex regex;
        private readonly string message;

        public RegexTextInput(string value, string pattern, string message)
        {
            Value = value;
            this.message = message;
            if (!string.IsNullOrEmpty(pattern))
            {
                try
                {
                    regex = new Regex("^(?:" + pattern + ")$");
                }
                catch (ArgumentException)
                {
                    regex = null;
                }
            }
        }

        public string Value { get; set; }

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName != VALUE_COLUMN || regex == null || string.IsNullOrEmpty(Value))
                {
                    return null;
                }
                return regex.IsMatch(Value) ? null : (string.IsNullOrEmpty(message) ? regex.ToString() : message);
            }
        }
    }

    /// <summary>
    /// A whole number checked against the range of a process validator (min and max included);
    /// the message is the error shown otherwise (an empty value always passes).
    /// </summary>
    public class IntValInput : IValidateableInput, IDataErrorInfo
    {
        private const string VALUE_COLUMN = "Value";
        private readonly int minValue;
        private readonly int maxValue;
        private readonly string message;

        public IntValInput(string value, int minValue, int maxValue, string message)
        {
            Value = value;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.message = message;
        }

        public string Value { get; set; }

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName != VALUE_COLUMN || string.IsNullOrEmpty(Value))
                {
                    return null;
                }
                int parsed;
                bool valid = int.TryParse(Value.Trim(), out parsed) && parsed >= minValue && parsed <= maxValue;
                if (valid)
                {
                    return null;
                }
                return string.IsNullOrEmpty(message) ? string.Format("{0} - {1}", minValue, maxValue) : message;
            }
        }
    }
}
