using System;

using EnvDTE;
using Microsoft.VisualStudio.Shell;

using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.core.client
{
    public class VisualStudioLanguageProvider : ILanguageProvider
    {
        /// <summary>
        /// This will always get the current UI Culture and not the culture from the Regional settings window
        /// </summary>
        private static bool USE_UI_CULTURE = true;

        /// <summary>
        /// Get the language setting from VisualStudio
        /// </summary>
        /// <returns>The language, or null if this is not available</returns>
        public string GetLanguage()
        {
            try
            {
                // Converts "en-GB" to "en_GB" by swapping the hyphen for an underscore.
                string culture = System.Globalization.CultureInfo.CurrentUICulture.Name.Replace('-', '_');

                // While this flag is true the IDE setting below is never read.
                if (USE_UI_CULTURE)
                    return culture;
                
                //Get the current language and regional setting
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                if (dte == null)
                {
                    return null;
                }

                //Get the International setting (the regional setting)
                Properties _Props = dte.get_Properties("Environment", "International");
                Property _Prop = _Props.Item("Language");
                if (_Prop == null)
                {
                    return null;
                }

                //Get the culture        
                string value = _Prop.Value.ToString();
                // The Language property holds a numeric locale id that GetCultureInfo turns into a
                // culture.
                int id = Convert.ToInt32(value);

                //Swap from the windows "-" format to the java "_" format
                //ie. en-gb becomes en_gb
                System.Globalization.CultureInfo culture1 = System.Globalization.CultureInfo.GetCultureInfo(id);
                return culture1 != null ? culture1.Name.Replace('-', '_') : null;
            }
            catch (Exception exception)
            {
                // Any failure, such as a non-numeric value or an unknown id, is logged and yields
                // null.
                RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Problem while evaluating current language: " + exception);
            }
            return null;
        }
    }
}
