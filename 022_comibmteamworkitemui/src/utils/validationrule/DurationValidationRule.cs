/*
 * Validates duration text by checking only its first character: text starting with a digit, empty
 * text, null and non-string values all pass.
 */
using System;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Controls;

namespace com.ibm.team.workitem.ui.utils.validationrule
{
  internal class DurationValidationRule : ValidationRule
  {

    public override ValidationResult Validate( object value, System.Globalization.CultureInfo cultureInfo )
    {
      if ( value is string )
      {
        string time = (string)value;
        return Validate( time );
      }

      return new ValidationResult( true, null );
    }

    public static bool IsValid( string time )
    {
      ValidationResult result = Validate( time );
      return result.IsValid;
    }

    private static ValidationResult Validate( string time )
    {
      if ( !String.IsNullOrEmpty( time ) )
      {
        // For example "3h" passes and "h3" fails, since only the one-character prefix is parsed.
        string digits = time.Substring( 0, 1 );
        int timevalue;
        if ( !int.TryParse( digits, out timevalue ) )
        {
          return new ValidationResult( false, WorkItemUIResources.DurationValidation_Tooltip );
        }
      }
      return new ValidationResult( true, null );
    }
  }
}
