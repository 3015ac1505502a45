using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using com.ibm.team.workitem.ui.explorer.attributes;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.workitem.ui.utils.converters
{
	/// <summary>
	/// Binds a Literal to its icon image for display; any other non-null value is shown as its
	/// string form and null stays null.
	/// </summary>
	public class LiteralToImageConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{

			if (value != null)
			{
				if (value is Literal)
				{
					try
					{
						Literal literal = (Literal)value;

						// A literal with no icon URL gets an empty BitmapImage rather than null,
						// so the bound image shows nothing instead of failing.
						return literal.IconURL != null ? new BitmapImage(literal.IconURL) : new BitmapImage();

					}
					catch (Exception exception)
					{
						RTCTrace.Msg(TraceLevel.Warning, exception.Message);
						//Cannot find a better way to present an unknown image
						return new BitmapImage();
					}

				}
				else
				{
					//if it isn't a literal, just assume it is a string
					return value.ToString();
				}
			}
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; binding this converter TwoWay throws on write-back.
			throw new NotSupportedException();
		}
	}
}
