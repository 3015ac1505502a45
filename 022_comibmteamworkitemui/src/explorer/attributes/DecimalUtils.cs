using System;
using System.Globalization;

namespace com.ibm.team.workitem.ui.explorer.attributes
{
    /// <summary>
    /// Decimal attribute values in their raw form: the form the server sends and expects, with
    /// '.' as the decimal separator and no group separators (invariant culture).
    /// </summary>
    public static class DecimalUtilsRaw
    {
        private const NumberStyles RawStyle = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint
            | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite;

        /// <summary>True when the text is a decimal in the raw form.</summary>
        public static bool IsValidDecimalRaw(string value)
        {
            decimal parsed;
            return value != null && decimal.TryParse(value, RawStyle, CultureInfo.InvariantCulture, out parsed);
        }

        internal static bool TryParse(string value, out decimal parsed)
        {
            parsed = 0;
            return value != null && decimal.TryParse(value, RawStyle, CultureInfo.InvariantCulture, out parsed);
        }

        internal static string Format(decimal value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Decimal attribute values as the user sees and types them: in the current culture's form.
    /// The out flag of the conversions is true when the input converted; otherwise the input comes
    /// back unchanged.
    /// </summary>
    public static class DecimalUtilsLocale
    {
        private const NumberStyles LocaleStyle = NumberStyles.Number;

        /// <summary>True when the text is a decimal in the current culture's form.</summary>
        public static bool IsValidDecimalInLocale(string value)
        {
            decimal parsed;
            return value != null && decimal.TryParse(value, LocaleStyle, CultureInfo.CurrentCulture, out parsed);
        }

        /// <summary>Raw form to the current culture's form.</summary>
        public static string ConvertToLocale(string raw, out bool isValid)
        {
            decimal parsed;
            isValid = DecimalUtilsRaw.TryParse(raw, out parsed);
            return isValid ? parsed.ToString(CultureInfo.CurrentCulture) : raw;
        }

        /// <summary>The current culture's form to the raw form.</summary>
        public static string ConvertToRaw(string localeValue, out bool isValid)
        {
            decimal parsed;
            isValid = localeValue != null
                && decimal.TryParse(localeValue.Trim(), LocaleStyle, CultureInfo.CurrentCulture, out parsed);
            if (!isValid)
            {
                return localeValue;
            }
            decimal.TryParse(localeValue.Trim(), LocaleStyle, CultureInfo.CurrentCulture, out parsed);
            return DecimalUtilsRaw.Format(parsed);
        }
    }
}
