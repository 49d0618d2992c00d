/*
 * Turns marked-up text into a TextBlock's inlines through two attached properties, and a change to
 * either one rebuilds all inlines with Fill. Fill walks the tag matches from left to right. It
 * adds the plain text between tags as runs, and each tag as a line break, a bold run or a
 * hyperlink.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ARPTray.View
{
    /// <summary>
    /// Shows a text with markup in a TextBlock: &lt;br /&gt; breaks the line, &lt;b&gt; is bold, and
    /// each &lt;a href="..."&gt; (quoted or not) is a hyperlink that runs LinkCommand with its href.
    /// </summary>
    public static class MarkupText
    {
        /// <summary>
        /// The lazy .*? ends each bold or link at its nearest closing tag, and Singleline lets the
        /// inner text span line breaks. Tags inside that inner text stay literal.
        /// </summary>
        private static readonly Regex Tags = new Regex(
            @"<br\s*/?>|<b>(?<bold>.*?)</b>|<a\s+href=""?(?<href>[^"">\s]*)""?\s*>(?<link>.*?)</a>",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static readonly DependencyProperty TextProperty = DependencyProperty.RegisterAttached(
            "Text", typeof(string), typeof(MarkupText), new PropertyMetadata(null, (d, e) => Fill((TextBlock)d)));

        /// <summary>
        /// A hyperlink copies the command when it is built, so a command set after the text needs
        /// its own rebuild.
        /// </summary>
        public static readonly DependencyProperty LinkCommandProperty = DependencyProperty.RegisterAttached(
            "LinkCommand", typeof(ICommand), typeof(MarkupText), new PropertyMetadata(null, (d, e) => Fill((TextBlock)d)));

        public static string GetText(DependencyObject element) => (string)element.GetValue(TextProperty);

        public static void SetText(DependencyObject element, string value) => element.SetValue(TextProperty, value);

        public static ICommand GetLinkCommand(DependencyObject element) => (ICommand)element.GetValue(LinkCommandProperty);

        public static void SetLinkCommand(DependencyObject element, ICommand value) => element.SetValue(LinkCommandProperty, value);

        private static void Fill(TextBlock textBlock)
        {
            var text = GetText(textBlock) ?? string.Empty;
            var position = 0;
            // Clearing first keeps a rebuild from appending to the old inlines.
            textBlock.Inlines.Clear();
            foreach (Match tag in Tags.Matches(text))
            {
                // Example: for "Hi<br/>there <b>x</b>" this adds "Hi", then "there " before the
                // bold, and the last step adds an empty run.
                textBlock.Inlines.Add(new Run(text.Substring(position, tag.Index - position)));
                if (tag.Groups["bold"].Success)
                {
                    textBlock.Inlines.Add(new Bold(new Run(tag.Groups["bold"].Value)));
                }
                else if (tag.Groups["href"].Success)
                {
                    textBlock.Inlines.Add(new Hyperlink(new Run(tag.Groups["link"].Value))
                    {
                        Command = GetLinkCommand(textBlock),
                        CommandParameter = tag.Groups["href"].Value
                    });
                }
                else
                {
                    textBlock.Inlines.Add(new LineBreak());
                }

                position = tag.Index + tag.Length;
            }

            textBlock.Inlines.Add(new Run(text.Substring(position)));
        }
    }
}
