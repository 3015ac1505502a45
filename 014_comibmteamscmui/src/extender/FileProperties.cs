using System;
using System.ComponentModel;

using com.ibm.team.scm.ui.itemssources;
using com.ibm.team.scm.ui.jazzproperties;
using com.ibm.team.scm.ui.resources;

namespace com.ibm.team.scm.ui.extender
{
    /// <summary>
    /// Expanded as a nested node in a property grid; ToString returns empty so the collapsed row
    /// shows no type name.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FileProperties
    {
        private readonly IPropertyDataCache cache;

        public FileProperties(IPropertyDataCache cache)
        {
            this.cache = cache;
        }

        /// <summary>
        /// Read from the cache on each use, so a value changed through the cache shows at once.
        /// Resource data without file properties gives empty ones, so the getters below never
        /// dereference null.
        /// </summary>
        private FilePropertyData file
        {
            get { return this.cache.ResourceProps.FileProperties ?? new FilePropertyData(null); }
        }

        [GlobalDisplayName("EXECUTABLE_PROPERTY")]
        public bool Executable
        {
            get { return this.file.Executable; }
        }

        [GlobalDisplayName("MIME_TYPE_PROPERTY")]
        public String MIMEType
        {
            get
            {
                if (this.file.ContentType != null)
                    return this.file.ContentType;
                
                // A null content type shows a placeholder text rather than an empty cell.
                return ScmUIResources.FILE_PROPERTY_TO_BE_SET;
            }

            set
            {
                // Staged in the cache, which sends it now or on Apply as its edit mode says.
                this.cache.SetMimeType(value);
            }
        }

        [GlobalDisplayName("LINE_DELIMITER_PROPERTY")]
        public LineDelimiterType LineDelimiter
        {
            get
            {
                String lineDelimiter = this.file.LineDelimiter;

                if (lineDelimiter == null)
                    return LineDelimiterType.TO_BE_SET;

                try
                {
                    // Case-insensitive parse, so a stored "lf" or "LF" maps to the same enum
                    // value.
                    return (LineDelimiterType)Enum.Parse(typeof(LineDelimiterType), lineDelimiter, true);
                }
                catch
                {
                    // Fallback for values with trailing text after a space: only the first word is
                    // compared. A value with no space makes IndexOf return -1 and Remove throw.
                    lineDelimiter = lineDelimiter.Remove(lineDelimiter.IndexOf(" "));

                    foreach (LineDelimiterType value in Enum.GetValues(typeof(LineDelimiterType)))
                        if (lineDelimiter.Equals(value.ToString(), StringComparison.OrdinalIgnoreCase))
                            return value;

                    // Rethrows the original parse failure when the first word matches no enum
                    // name.
                    throw;
                }
            }

            set
            {
                this.cache.SetLineDelimiter(value);
            }
        }

        public override String ToString()
        {
            return String.Empty;
        }
    }
}
