/*
 * Converts enum values to localized display strings and back. Outgoing conversion builds a
 * resource key of the form TypeName_Value, looks it up in ScmUIResources for the culture, and
 * falls back to the key itself. Incoming conversion uses a per-culture reverse table, built lazily
 * by passing each standard value through that same outgoing conversion, so the two directions
 * agree. Non-string input goes to the base EnumConverter, and so do strings missing from the
 * table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
    /// <summary>
    /// Converts enum values to and from their localized display strings.
    /// </summary>
    public class GlobalEnumConverter : EnumConverter
    {
        /// <summary>
        /// Maps culture to a display-string-to-value table. Each table is built on the first
        /// request for its culture and is only added to this cache, never rebuilt.
        /// </summary>
        Dictionary<CultureInfo, Dictionary<string, object>> lookupTables;

        public GlobalEnumConverter(Type type) : base(type) { 
            lookupTables = new Dictionary<CultureInfo, Dictionary<string, object>>();
        }

        private Dictionary<string, object> GetLookupTable(CultureInfo culture)
        {
            Dictionary<string, object> table = null;
            // A null culture resolves to the current culture, so both share one cached table.
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }

            if (!lookupTables.TryGetValue(culture, out table))
            {
                table = new Dictionary<string, object>();
                // ConvertToString goes through the ConvertTo override below, so table keys are
                // exactly the strings that ConvertTo produces.
                foreach (Object o in this.GetStandardValues())
                {
                    string s = this.ConvertToString(null, culture, o);
                    if (s != null)
                    {
                        // Add throws ArgumentException if two enum values produce the same display
                        // string.
                        table.Add(s, o);
                    }
                }
                lookupTables.Add(culture, table);
            }

            return table;
        }


        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = value as string;
            if (s != null)
            {
                Dictionary<string, object> table = GetLookupTable(culture);
                object o = null;
                if (!table.TryGetValue(s, out o))
                {
                    // Strings not in the table, such as raw enum names, are parsed by
                    // EnumConverter.
                    o = base.ConvertFrom(context, culture, value);
                }
                return o;
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }


        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null && destinationType == typeof(string))
            {
                System.Type type = value.GetType();
                // Example: value Red of an enum type named Color gives the key "Color_Red".
                // Type.Name has no namespace.
                String key = String.Format("{0}_{1}", type.Name, value.ToString());
                String s = ScmUIResources.ResourceManager.GetString(key, culture);
                if (s == null)
                {
                    // With no resource, the key itself is shown. GetLookupTable stores that same
                    // key, so converting it back still yields the value.
                    s = key;
                }
                return s;
            }
            
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
