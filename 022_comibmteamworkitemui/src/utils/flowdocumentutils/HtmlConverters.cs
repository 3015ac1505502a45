/*
 * Converts between the HTML of work item texts and WPF FlowDocument XAML, in both directions.
 * HtmlToFlowDocumentConverter splits the HTML into comments, tags and text with one regular
 * expression and writes XAML through an XmlWriter. It tracks whether a Paragraph is open and keeps
 * a stack of the open inline elements, so every element it starts is ended even when the HTML's
 * tags are unbalanced. HtmlFromXamlConverter loads saved XAML into an XmlDocument and walks it
 * recursively, turning paragraphs, line breaks and font formatting into HTML tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace com.ibm.team.workitem.ui.utils.flowdocumentutils
{
    /// <summary>
    /// Turns the HTML of a work item text (description, comment) into the XAML of a FlowDocument:
    /// paragraphs (p, div, li, and text outside them), line breaks (br), bold (b, strong),
    /// italic (i, em), underline (u), links (a href) and spans; other tags are dropped and their
    /// text kept. The HTML need not be well formed.
    /// </summary>
    public static class HtmlToFlowDocumentConverter
    {
        /// <summary>
        /// The alternatives are tried in order. First a comment, matched lazily across lines. Then
        /// a tag, with group 1 the optional slash, group 2 the name and group 3 the rest up to
        /// '&gt;'. Then group 4, a run of text. Last comes a lone '&lt;' that starts no tag, as in
        /// "a &lt; b". Together they match every character, so no input is skipped.
        /// </summary>
        private static readonly Regex TOKEN = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z][a-zA-Z0-9]*)([^>]*)>|([^<]+)|<", RegexOptions.Singleline);
        /// <summary>
        /// The value is in double quotes (group 1), single quotes (group 2), or unquoted up to
        /// whitespace or '&gt;' (group 3).
        /// </summary>
        private static readonly Regex HREF = new Regex(@"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);

        /// <summary>
        /// Maps HTML tag names to the XAML element started for them, ignoring case; several tags
        /// share an element, e.g. b and strong both open Bold.
        /// </summary>
        private static readonly Dictionary<string, string> INLINE = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "b", "Bold" }, { "strong", "Bold" }, { "i", "Italic" }, { "em", "Italic" }, { "u", "Underline" },
            { "a", FlowDocumentUtil.HyperlinkDocument }, { "span", FlowDocumentUtil.SpanDocument }, { "font", FlowDocumentUtil.SpanDocument }
        };

        /// <summary>
        /// These tags only end the current paragraph, whether they open or close; the next text, br
        /// or inline tag starts a new Paragraph.
        /// </summary>
        private static readonly HashSet<string> BLOCK = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "p", "div", "li", "ul", "ol", "h1", "h2", "h3", "h4", "h5", "h6", "blockquote", "pre", "table", "tr"
        };

        /// <summary>
        /// Null or empty HTML yields an empty FlowDocument element.
        /// </summary>
        public static string ConvertHtmlToFlowDocumentString(string html)
        {
            StringBuilder xaml = new StringBuilder();
            // With the declaration omitted, the result holds only the FlowDocument element.
            using (XmlWriter writer = XmlWriter.Create(xaml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement(FlowDocumentUtil.FlowDocumentType, FlowDocumentUtil.FlowDocumentNamespace);
                bool inParagraph = false;
                // The inline elements open in the current paragraph, innermost last.
                Stack<string> open = new Stack<string>();
                foreach (Match token in TOKEN.Matches(html ?? string.Empty))
                {
                    // A comment is dropped whole, together with any tags written inside it.
                    if (token.Value.StartsWith("<!--", StringComparison.Ordinal))
                    {
                        continue;
                    }
                    // Entities are decoded here; e.g. "&lt;b&gt;" becomes the literal text "<b>",
                    // which WriteString escapes again, so it shows as text and not as bold.
                    if (token.Groups[4].Success || token.Value == "<")
                    {
                        string text = HttpUtility.HtmlDecode(token.Value);
                        if (text.Length == 0)
                        {
                            continue;
                        }
                        if (!inParagraph)
                        {
                            // Whitespace between blocks, such as the newline between </p> and <p>,
                            // creates no empty paragraph, while whitespace inside a paragraph is
                            // kept.
                            if (text.Trim().Length == 0)
                            {
                                continue;
                            }
                            writer.WriteStartElement(FlowDocumentUtil.FlowDocumentParagraph, FlowDocumentUtil.FlowDocumentNamespace);
                            inParagraph = true;
                        }
                        writer.WriteStartElement(FlowDocumentUtil.RunDocument, FlowDocumentUtil.FlowDocumentNamespace);
                        // xml:space="preserve" keeps the run's leading and trailing spaces, e.g.
                        // the space in "<b>a</b> b".
                        writer.WriteAttributeString("xml", "space", null, "preserve");
                        writer.WriteString(text);
                        writer.WriteEndElement();
                        continue;
                    }
                    // Tags in neither table, such as img or td, fall through every branch and
                    // write nothing, while their inner text still arrives as text tokens.
                    bool closing = token.Groups[1].Value == "/";
                    string tag = token.Groups[2].Value.ToLowerInvariant();
                    string element;
                    // A br tag, and a closing </br> too, adds a LineBreak. A paragraph is opened
                    // first, because a FlowDocument holds only blocks.
                    if (tag == "br")
                    {
                        if (!inParagraph)
                        {
                            writer.WriteStartElement(FlowDocumentUtil.FlowDocumentParagraph, FlowDocumentUtil.FlowDocumentNamespace);
                            inParagraph = true;
                        }
                        writer.WriteStartElement(FlowDocumentUtil.FlowDocumentLineBreak, FlowDocumentUtil.FlowDocumentNamespace);
                        writer.WriteEndElement();
                    }
                    else if (BLOCK.Contains(tag))
                    {
                        // A block tag ends the paragraph (and the inlines open in it).
                        if (inParagraph)
                        {
                            CloseParagraph(writer, open);
                            inParagraph = false;
                        }
                    }
                    else if (INLINE.TryGetValue(tag, out element))
                    {
                        // A closing tag ends every element above its match, innermost first. For
                        // "<b><i>x</b>y" both Italic and Bold end, so y is plain and the XML stays
                        // nested. A closing tag with no open match is ignored.
                        if (closing)
                        {
                            if (open.Contains(element))
                            {
                                while (open.Count > 0)
                                {
                                    string top = open.Pop();
                                    writer.WriteEndElement();
                                    if (top == element)
                                    {
                                        break;
                                    }
                                }
                            }
                            continue;
                        }
                        if (!inParagraph)
                        {
                            writer.WriteStartElement(FlowDocumentUtil.FlowDocumentParagraph, FlowDocumentUtil.FlowDocumentNamespace);
                            inParagraph = true;
                        }
                        writer.WriteStartElement(element, FlowDocumentUtil.FlowDocumentNamespace);
                        // NavigateUri is written only when the href parses as an absolute URI,
                        // after decoding entities such as &amp; in a query. A relative or missing
                        // href gives a Hyperlink with no target.
                        if (element == FlowDocumentUtil.HyperlinkDocument)
                        {
                            Match href = HREF.Match(token.Groups[3].Value);
                            Uri uri;
                            string target = href.Success ? HttpUtility.HtmlDecode(href.Groups[1].Success ? href.Groups[1].Value : href.Groups[2].Success ? href.Groups[2].Value : href.Groups[3].Value) : null;
                            if (target != null && Uri.TryCreate(target, UriKind.Absolute, out uri))
                            {
                                writer.WriteAttributeString(FlowDocumentUtil.HyperLinkNavigateUri, uri.AbsoluteUri);
                            }
                        }
                        // A self-closing tag such as <span/> is ended at once and not pushed, so
                        // no element waits for a closing tag that never comes.
                        if (token.Groups[3].Value.TrimEnd().EndsWith("/", StringComparison.Ordinal))
                        {
                            writer.WriteEndElement();
                        }
                        else
                        {
                            open.Push(element);
                        }
                    }
                }
                // Ends any paragraph and inlines still open when the HTML runs out.
                if (inParagraph)
                {
                    CloseParagraph(writer, open);
                }
                writer.WriteEndElement();
            }
            // This is read after the using block, when disposing the writer has flushed everything
            // into the builder.
            return xaml.ToString();
        }

        /// <summary>
        /// Ends the open inlines innermost first, then the Paragraph, and leaves the stack empty
        /// for the next paragraph.
        /// </summary>
        private static void CloseParagraph(XmlWriter writer, Stack<string> open)
        {
            while (open.Count > 0)
            {
                open.Pop();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Turns the XAML that a WPF text range saves (a Section of paragraphs with runs, spans,
    /// bold, italic, underline, hyperlinks and line breaks) into HTML for a work item text:
    /// paragraphs are separated by line breaks, formatting becomes b, i, u and a.
    /// </summary>
    public static class HtmlFromXamlConverter
    {
        /// <summary>
        /// Null or empty XAML yields an empty string; XAML that is not well formed makes Load
        /// throw.
        /// </summary>
        public static string ConvertXamlToHtml(string xaml)
        {
            if (string.IsNullOrEmpty(xaml))
            {
                return string.Empty;
            }
            XmlDocument document = new XmlDocument { XmlResolver = null };
            // With DTD processing prohibited and no resolver, a DTD in the input makes loading
            // fail, and no external resource is fetched.
            using (XmlReader reader = XmlReader.Create(new StringReader(xaml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                document.Load(reader);
            }
            StringBuilder html = new StringBuilder();
            // This flag is passed by reference, so it holds across nesting. For example, a Section
            // holding paragraphs "a" and "b" gives "a<br/>b".
            bool firstParagraph = true;
            WriteChildren(document.DocumentElement, html, ref firstParagraph);
            return html.ToString();
        }

        private static void WriteChildren(XmlNode node, StringBuilder html, ref bool firstParagraph)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                Write(child, html, ref firstParagraph);
            }
        }

        private static void Write(XmlNode node, StringBuilder html, ref bool firstParagraph)
        {
            if (node.NodeType == XmlNodeType.Text || node.NodeType == XmlNodeType.SignificantWhitespace || node.NodeType == XmlNodeType.Whitespace)
            {
                // Only text inside inline elements is written, so whitespace that only formats
                // Section or Paragraph markup is dropped.
                if (node.ParentNode != null && (node.ParentNode.LocalName == FlowDocumentUtil.RunDocument || node.ParentNode.LocalName == FlowDocumentUtil.SpanDocument
                    || node.ParentNode.LocalName == "Bold" || node.ParentNode.LocalName == "Italic" || node.ParentNode.LocalName == "Underline"
                    || node.ParentNode.LocalName == FlowDocumentUtil.HyperlinkDocument))
                {
                    html.Append(HttpUtility.HtmlEncode(node.Value));
                }
                return;
            }
            // Comments, processing instructions and other non-element nodes add nothing.
            if (node.NodeType != XmlNodeType.Element)
            {
                return;
            }
            XmlElement element = (XmlElement)node;
            switch (element.LocalName)
            {
                case "Paragraph":
                    // Each paragraph after the first is preceded by a line break, since paragraphs
                    // become line-separated text.
                    if (!firstParagraph)
                    {
                        html.Append("<br/>");
                    }
                    firstParagraph = false;
                    WriteFormatted(element, html, ref firstParagraph);
                    return;
                case "LineBreak":
                    html.Append("<br/>");
                    return;
                case "Bold":
                    html.Append("<b>");
                    WriteFormatted(element, html, ref firstParagraph);
                    html.Append("</b>");
                    return;
                case "Italic":
                    html.Append("<i>");
                    WriteFormatted(element, html, ref firstParagraph);
                    html.Append("</i>");
                    return;
                case "Underline":
                    html.Append("<u>");
                    WriteFormatted(element, html, ref firstParagraph);
                    html.Append("</u>");
                    return;
                case "Hyperlink":
                    // GetAttribute returns an empty string when NavigateUri is absent, which gives
                    // href="".
                    string target = element.GetAttribute(FlowDocumentUtil.HyperLinkNavigateUri);
                    // HtmlAttributeEncode escapes quotes, so the target cannot end the attribute
                    // early.
                    html.Append("<a href=\"").Append(HttpUtility.HtmlAttributeEncode(target)).Append("\">");
                    WriteFormatted(element, html, ref firstParagraph);
                    html.Append("</a>");
                    return;
                // Section, Run, Span and unknown elements add no tag of their own but keep their
                // children and font attributes.
                default:
                    WriteFormatted(element, html, ref firstParagraph);
                    return;
            }
        }

        /// <summary>The element's children, inside the tags its font attributes ask for.</summary>
        private static void WriteFormatted(XmlElement element, StringBuilder html, ref bool firstParagraph)
        {
            // For example, a Run with FontWeight="Bold" and FontStyle="Italic" gives
            // <b><i>text</i></b>. The tags close in reverse order so they nest.
            bool bold = FlowDocumentUtil.FlowDocumentBoldFontWeight.Equals(element.GetAttribute(FlowDocumentUtil.FlowDocumentFontWeight), StringComparison.OrdinalIgnoreCase);
            bool italic = "Italic".Equals(element.GetAttribute(FlowDocumentUtil.FlowDocumentFontStyle), StringComparison.OrdinalIgnoreCase);
            // TextDecorations is matched as a substring, so a value that lists several decorations
            // still counts as underlined; an absent attribute reads as an empty string and does
            // not match.
            bool underline = element.GetAttribute(FlowDocumentUtil.FlowDocumentTextDecorations).IndexOf(FlowDocumentUtil.FlowDocumentUnderlineTextDecoration, StringComparison.OrdinalIgnoreCase) >= 0;
            if (bold) html.Append("<b>");
            if (italic) html.Append("<i>");
            if (underline) html.Append("<u>");
            WriteChildren(element, html, ref firstParagraph);
            if (underline) html.Append("</u>");
            if (italic) html.Append("</i>");
            if (bold) html.Append("</b>");
        }
    }
}
