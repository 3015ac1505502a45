/*
 * A mutable pair of strings, a name and a value, exposed as properties tagged with
 * GlobalDisplayName resource keys so a property grid can show and edit each entry.
 */
namespace com.ibm.team.scm.ui.extender
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing.Design;

    using com.ibm.team.scm.ui.resources;

    internal class PropertyDictionaryEntry
    {
        public PropertyDictionaryEntry(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        [GlobalDisplayName("NAME_PROPERTY"), SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId="string")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// The Editor attribute makes designers such as PropertyGrid edit this property with
        /// MultilineStringEditor, so a value can span several lines.
        /// </summary>
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor)), GlobalDisplayName("VALUE_PROPERTY")]
        public string Value
        {
            get { return value; }
            // The field must be qualified with this because it shares its name with the setter's
            // implicit value parameter.
            set { this.value = value; }
        }

        private string name;
        private string value;
    }
}
