using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;

namespace LANDETRO.OneMail.Installation.UI
{
    public static class FlowDocumentHelper
    {
        private static readonly Regex Link = new Regex(@"\[([^\]]+)\]\[(https?://[^\]]+)\]");

        /// <summary>
        /// One paragraph per blank-line separated block of the text; "[name][url]" becomes a link
        /// named name. The styles, when given, apply to the paragraphs and the links.
        /// </summary>
        public static FlowDocument CreateFlowDocumentText(string text, Style paragraphStyle, Style hyperlinkStyle)
        {
            var document = new FlowDocument();
            foreach (string block in text.Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                var paragraph = new Paragraph { Style = paragraphStyle };
                int position = 0;
                foreach (Match match in Link.Matches(block))
                {
                    paragraph.Inlines.Add(new Run(block.Substring(position, match.Index - position)));
                    paragraph.Inlines.Add(new Hyperlink(new Run(match.Groups[1].Value)) { NavigateUri = new Uri(match.Groups[2].Value), Style = hyperlinkStyle });
                    position = match.Index + match.Length;
                }
                paragraph.Inlines.Add(new Run(block.Substring(position)));
                document.Blocks.Add(paragraph);
            }
            return document;
        }
    }
}
