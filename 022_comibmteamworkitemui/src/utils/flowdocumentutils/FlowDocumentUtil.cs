/*
 * Holds the element names, attribute names and a few attribute values used when reading or
 * building FlowDocument XAML as text, so each name is spelled in one place.
 */
using System;

namespace com.ibm.team.workitem.ui.utils.flowdocumentutils
{
	public class FlowDocumentUtil
	{
        /// <summary>
        /// The standard WPF presentation XAML namespace URI that FlowDocument elements belong to;
        /// unlike the names below, it is a static field rather than a constant.
        /// </summary>
        public static String FlowDocumentNamespace =
			"http://schemas.microsoft.com/winfx/2006/xaml/presentation";
		
		public const String FlowDocumentType = "FlowDocument";
		public const String RunDocument = "Run";
		public const String SpanDocument = "Span";
		public const String HyperlinkDocument = "Hyperlink";
		public const String HyperLinkNavigateUri = "NavigateUri";
		public const String HyperlinkTargetName = "TargetName";
        public const String SectionDocument = "Section";
		public const String FlowDocumentLineBreak = "LineBreak";
		public const String FlowDocumentParagraph = "Paragraph";
        public const String FlowDocumentFontFamily = "FontFamily";
        public const String FlowDocumentFontSize = "FontSize";
        /// <summary>
        /// Attribute values pair with the attribute names above them: 18pt for FontSize, Bold for
        /// FontWeight and Underline for TextDecorations.
        /// </summary>
        public const String FlowDocumentLargeFontSize = "18pt";
        public const String FlowDocumentFontWeight = "FontWeight";
        public const String FlowDocumentBoldFontWeight = "Bold";
        public const String FlowDocumentFontStyle = "FontStyle";
        public const String FlowDocumentForeground = "Foreground";
        public const String FlowDocumentBackground = "Background";
        public const String FlowDocumentTextDecorations = "TextDecorations";
        public const String FlowDocumentUnderlineTextDecoration = "Underline";
        public const String FlowDocumentTextIndent = "TextIndent";
        public const String FlowDocumentTextAlignment = "TextAlignment";
	}
}
