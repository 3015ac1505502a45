/*
 * Tests for the core helpers: two kinds of string encryption, status text, date conversion,
 * wildcard matching, HSL-to-RGB conversion, lookups in JFS service documents, and joining and
 * splitting wrapper ids. The test classes share no state. The JFS test writes a temporary file and
 * deletes it in a finally block, so a failed assertion does not leave the file behind.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using com.ibm.team.foundation.core.encryption;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.core.wrappers;
using Xunit;

namespace Tests.foundation.core
{
    public class DataEncryptionTests
    {
        [Fact]
        public void StringRoundTripsAndIsNotStoredPlain()
        {
            string encrypted = DataEncryption.EncryptRijndael("s3cret pässword");
            Assert.NotEqual("s3cret pässword", encrypted);
            // The cipher bytes are read back as UTF-16 text, which is the encoding of .NET
            // strings, so the assertion fails if a readable fragment of the plain text survives in
            // the stored value.
            Assert.DoesNotContain("s3cret", Encoding.Unicode.GetString(Convert.FromBase64String(encrypted)));
            Assert.Equal("s3cret pässword", DataEncryption.DecryptRijndael(encrypted));
        }

        [Fact]
        public void EmptyDataGivesNull()
        {
            // Empty input gives null, not an empty cipher text, so callers must handle a null
            // result.
            Assert.Null(DataEncryption.EncryptRijndael(""));
        }

        [Fact]
        public void CorruptCipherTextGivesNull()
        {
            string encrypted = DataEncryption.EncryptRijndael("password");
            byte[] bytes = Convert.FromBase64String(encrypted);
            // Dropping the last three bytes truncates the cipher text. Decryption must report this
            // by returning null rather than by throwing.
            Assert.Null(DataEncryption.DecryptRijndael(Convert.ToBase64String(bytes, 0, bytes.Length - 3)));
        }

        [Fact]
        public void PasswordRoundTripsThroughTheMachineStore()
        {
            string encrypted = DataEncryption.EncryptPassword("pw");
            Assert.NotEqual("pw", encrypted);
            Assert.Equal("pw", DataEncryption.DecryptPassword(encrypted));
        }

        [Fact]
        public void PasswordThatWasNotProtectedGivesNull()
        {
            // The input is valid Base64 of plain UTF-16 text but was never produced by
            // EncryptPassword, so DecryptPassword must answer it with null.
            Assert.Null(DataEncryption.DecryptPassword(Convert.ToBase64String(Encoding.Unicode.GetBytes("plain text"))));
        }
    }

    public class StatusTests
    {
        [Fact]
        public void EachSeverityHasItsLabelAndTheSummaryNamesAll()
        {
            Assert.Equal("Error", Status.ToString(Severity.ERROR));
            Assert.Equal("Warning", Status.ToString(Severity.WARNING));
            Assert.Equal("Info", Status.ToString(Severity.INFO));
            Assert.Equal("OK", Status.ToString(Severity.OK));
            // A value outside the enum, here 42, falls through to the "Unknown severity" label
            // instead of throwing.
            Assert.Equal("Unknown severity", Status.ToString((Severity)42));

            Status status = new Status(Severity.ERROR, "deliver failed", new InvalidOperationException("locked"));
            string text = status.ToString();
            Assert.Contains("Error", text);
            Assert.Contains("deliver failed", text);
            Assert.Contains("locked", text);
            // A status built without an exception still prints, with "null" written where the
            // exception would appear.
            Assert.Contains("null", new Status(Severity.WARNING, "w").ToString());
            Assert.Equal(Severity.OK, Status.OK.Severity);
        }

        [Fact]
        public void CategoryStatusNamesItsCategory()
        {
            string text = new CategoryStatus(Severity.INFO, "checkin", "3 files").ToString();
            Assert.Contains("Info", text);
            Assert.Contains("checkin", text);
            Assert.Contains("3 files", text);
        }
    }

    public class UtilTests
    {
        [Fact]
        public void DatesConvertToIsoAndEpochMilliseconds()
        {
            // The input DateTime has an unspecified Kind, and the expected text keeps the same
            // hour before the Z, so formatting must not shift the value by the machine's offset.
            Assert.Equal("2024-02-29T13:05:09Z", DateUtils.FormatTimeISO8601(new DateTime(2024, 2, 29, 13, 5, 9)));
            // One second after 1970-01-01 UTC gives 1000, so the count is in milliseconds from the
            // Unix epoch.
            Assert.Equal(1000, DateUtils.GetTotalMilliseconds("1970-01-01T00:00:01Z"));
            // The result is compared only after ToUniversalTime, so a local-time result that names
            // the same instant also passes.
            Assert.Equal(new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc), DateUtils.GetDateFromTimestamp(1000).ToUniversalTime());
        }

        [Fact]
        public void UnreadableDateThrows()
        {
            Assert.Throws<FormatException>(() => DateUtils.GetTotalMilliseconds("not a date"));
        }

        [Fact]
        public void WildcardsMatchAnyTextAndOneCharacterOnly()
        {
            // '*' matches any run of characters, and the match need not cover the whole text:
            // "a*c" is found inside "xabcx".
            Assert.True(WildcardSearchUtil.IsMatch("xabcx", "a*c"));
            // '?' stands for exactly one character, while '.' is literal, which is why "fileXcs"
            // fails against "file.cs" on the next line.
            Assert.True(WildcardSearchUtil.IsMatch("file.cs", "file.?s"));
            Assert.False(WildcardSearchUtil.IsMatch("fileXcs", "file.cs"));
            // Matching is case-sensitive unless RegexOptions such as IgnoreCase are passed in.
            Assert.False(WildcardSearchUtil.IsMatch("ABC", "abc"));
            Assert.True(WildcardSearchUtil.IsMatch("ABC", "a?c", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
        }

        [Fact]
        public void HslGivesTheRgbOfEachSextant()
        {
            int r, g, b;
            // Worked example: hue 0 at full saturation and lightness 0.5 is pure red, (255, 0, 0).
            // Hue 120 gives pure green in the same way.
            HSLColorUtil.GetRGBFromHSLColor(0, 1f, 0.5f, out r, out g, out b);
            Assert.Equal(new[] { 255, 0, 0 }, new[] { r, g, b });
            HSLColorUtil.GetRGBFromHSLColor(120, 1f, 0.5f, out r, out g, out b);
            Assert.Equal(new[] { 0, 255, 0 }, new[] { r, g, b });
            // At lightness 0.75 the two weaker channels come out at 127, not 128, so the expected
            // values are 0.5 × 255 = 127.5 truncated rather than rounded.
            HSLColorUtil.GetRGBFromHSLColor(240, 1f, 0.75f, out r, out g, out b);
            Assert.Equal(new[] { 127, 127, 255 }, new[] { r, g, b });
            // Hue 30 lies half-way through the red-to-yellow sextant, so green is half of 255,
            // again truncated to 127.
            HSLColorUtil.GetRGBFromHSLColor(30, 1f, 0.5f, out r, out g, out b);
            Assert.Equal(new[] { 255, 127, 0 }, new[] { r, g, b });
            HSLColorUtil.GetRGBFromHSLColor(360, 1f, 0.75f, out r, out g, out b);
            Assert.Equal(new[] { 127, 127, 127 }, new[] { r, g, b });
        }

        [Fact]
        public void JfsDocumentValuesAreFoundByTheirServiceQuery()
        {
            // Minimal RDF description holding two service elements in the jp06 namespace. Their
            // values are the rdf:resource attributes.
            string xml = "<rdf:Description xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#' " +
                         "xmlns:jp06='http://jazz.net/xmlns/prod/jazz/process/0.6/'>" +
                         "<jp06:processSecurity rdf:resource='https://repo/process-security'/>" +
                         "<jp06:projectAreas rdf:resource='https://repo/project-areas'/></rdf:Description>";
            string path = Path.GetTempFileName();
            File.WriteAllText(path, xml);
            try
            {
                // The same checks run against a navigator built from bytes and against one built
                // from a file path, so both overloads must resolve the prefixes and values alike.
                foreach (XPathNavigator nav in new[] { JFSXMLParserUtil.GetPathNavigator(Encoding.UTF8.GetBytes(xml)), JFSXMLParserUtil.GetPathNavigator(path) })
                {
                    XmlNamespaceManager manager = JFSXMLParserUtil.GetJFSNamespaceManager(nav);
                    Assert.Equal("https://repo/process-security",
                        JFSXMLParserUtil.GetValue(nav, manager, JFSXMLParserUtil.GetServiceURI(JFSXMLParserUtil.JFSServiceNames.PROCESS_SECURITY)));
                    Assert.Equal("https://repo/project-areas",
                        JFSXMLParserUtil.GetValue(nav, manager, JFSXMLParserUtil.GetServiceURI(JFSXMLParserUtil.JFSServiceNames.PROJECT_AREA)));
                    // An XPath that matches no element in the document gives null, not an
                    // exception.
                    Assert.Null(JFSXMLParserUtil.GetValue(nav, manager, JFSXMLParserUtil.GetXPathForOperationID("deliver")));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MalformedJfsDocumentGivesNoNavigator()
        {
            // Malformed XML gives a null navigator instead of throwing.
            Assert.Null(JFSXMLParserUtil.GetPathNavigator(Encoding.UTF8.GetBytes("<unclosed>")));
        }
    }

    public class WrapperTests
    {
        [Fact]
        public void WrapperIdsCombineAndSplit()
        {
            string itemId, queryId;
            // CombineIds and GetItemIds are inverses: both ids come back unchanged after a round
            // trip.
            Assert.True(WrapperData.GetItemIds(WrapperData.CombineIds("_item", "_query"), out itemId, out queryId));
            Assert.Equal("_item", itemId);
            Assert.Equal("_query", queryId);
            // An id with an empty first part is rejected, and itemId is set to null. Null input
            // also returns false.
            Assert.False(WrapperData.GetItemIds("::b", out itemId, out queryId));
            Assert.Null(itemId);
            Assert.False(WrapperData.GetItemIds(null, out itemId, out queryId));
        }
    }
}
