/*
 * Converts work item values for one-way WPF binding. A Literal becomes an image when the parameter
 * is Icon (from its icon URL) or Current (a fixed overlay image), and otherwise its display name;
 * a TimeStamp becomes its formatted time, a project area its name, and anything else passes
 * through. Image failures are traced and replaced by an empty BitmapImage.
 */
using System;
using System.Windows.Data;
using com.ibm.team.workitem.ui.explorer.attributes;
using com.ibm.team.workitem.ui.resources;
using System.Windows.Media.Imaging;
using com.ibm.team.workitem.common.model;
using Attribute = com.ibm.team.workitem.ui.explorer.attributes.Attribute;
using com.ibm.team.process.@internal.common.rest;
using com.ibm.team.process.common;

namespace com.ibm.team.workitem.ui.utils.converters
{
  /// <summary>
  /// Converter to ready non string values off the work item
  /// Ex: In the work item link - the target or source will be a literal for which the Uri of the icon etc needs to be extracted
  /// </summary>
  public class WorkItemAttributeConverter : IValueConverter
  {
    /// <summary>
    /// Shared instance for bindings that reference the converter statically.
    /// </summary>
    public static WorkItemAttributeConverter Instance = new WorkItemAttributeConverter();

    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      if ( value is Literal )
      {
        Literal literal = (Literal) value;
        // A null parameter falls through to the display name; a non-string parameter fails this
        // cast.
        string literalType = (string)parameter;
        if ( literalType=="Icon" )
        {
          Uri imageUri = literal.IconURL;
          try
          {
            // A null icon URL yields an empty image rather than an exception.
            return imageUri != null ? new System.Windows.Media.Imaging.BitmapImage( imageUri ) : new BitmapImage();
          }
          catch ( Exception e )
          {
            com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg( System.Diagnostics.TraceLevel.Warning, e.Message );
            return new BitmapImage();
          }
        }
        else
          if ( literalType == "Current" )
          {
            // The Current case ignores the literal's own icon.
            Uri uri = WorkItemImagePool.GetImageUri( "current_ovr.gif", "EnabledIcons/" );
            try
            {
              return uri != null ? new System.Windows.Media.Imaging.BitmapImage( uri ) : new BitmapImage();
            }
            catch ( Exception e )
            {
              com.ibm.team.RTC.NET.diagnostic.RTCTrace.Msg( System.Diagnostics.TraceLevel.Warning, e.Message );
              return new BitmapImage();
            }
          }
        return literal.DisplayName;
      }
      else
        if ( value is TimeStamp )
        {
           TimeStamp timeStamp = (TimeStamp)value;
           return timeStamp.FormattedTime;
          }
      else
        if ( value is ProjectAreaWorkingCopy )
        {
          ProjectAreaWorkingCopy projectArea = (ProjectAreaWorkingCopy)value;
          return projectArea.DTO.Name;
        }
      else
        //Ignore
        return value;
    }

    public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
    {
      // Binding back is not supported, so two-way bindings with this converter fail.
      throw new Exception( WorkItemUIResources.ConverterException );
    }
  }
}
