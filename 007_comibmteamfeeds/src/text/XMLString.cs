using System;

namespace com.ibm.team.feeds.text
{
    /// <summary>
    /// Immutable wrapper around XML or HTML text. The stored text is never null, so null input is
    /// treated as "".
    /// </summary>
    public sealed class XMLString
    {
        public static readonly XMLString EMPTY = createFromXMLText("");
         
        private string fXMLText = string.Empty; // never null

        /**
         * @param plainText - possibly null
         * @return
         */
        public static XMLString createFromPlainText(string plainText)
        {
            // Plain text goes through the HTML output handler, which decides how the text is
            // escaped.
            HTMLOutputHandler handler = new HTMLOutputHandler();
            handler.beginDocument();
            handler.text(plainText);
            handler.endDocument();
            return handler.getHTML();
        }

        /**
         * @param xmlText - possibly null
         * @return
         */
        public static XMLString createFromXMLText(String xmlText)
        {
            return new XMLString(xmlText);
        }

        private XMLString(string xmlText)
        {
            if (xmlText != null)
            {
                fXMLText = xmlText;
            }
        }

        /**
         * @return the plain text corresponding to this XML string
         */
        public String getPlainText()
        {
            PlainTextHandler handler = new PlainTextHandler();
            XMLConverter.parseHTML(this, handler);
            return handler.getText();
        }

        /**
         * @return the raw string corresponding to this XML string; useful if serialization is needed
         */
        public String getXMLText()
        {
            return fXMLText;
        }

        /**
         * @param other
         * @return this string with the other string appended
         */
        public XMLString concat(XMLString other)
        {
            // Joins the raw markup without parsing; passing a null other throws.
            return XMLString.createFromXMLText(this.getXMLText() + other.getXMLText());
        }

        /// <summary>
        /// hashCode and equals use Java-style names and do not override GetHashCode or Equals, so
        /// .NET collections ignore them.
        /// </summary>
        public int hashCode()
        {
            return fXMLText.GetHashCode();
        }

        public bool equals(object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            if (this.GetType() != obj.GetType())
                return false;
            XMLString other = (XMLString)obj;
            return fXMLText.Equals(other.fXMLText);
        }

        public override string ToString()
        {
            return getXMLText();
        }
    }
}
