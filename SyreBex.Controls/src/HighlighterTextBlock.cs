/*
 * Rebuilds the block's inlines whenever either text property changes. The original text is split,
 * left to right, at every case-insensitive match of the search text into plain runs and bold runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SyreBex.Controls
{
    /// <summary>
    /// 显示 OriginalText，其中与 SearchText 相同的部分（不分大小写）加粗
    /// </summary>
    public class HighlighterTextBlock : TextBlock
    {
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText", typeof(string), typeof(HighlighterTextBlock), new PropertyMetadata(null, OnTextChanged));

        /// <summary>
        /// 要突出的文字
        /// </summary>
        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
            set { SetValue(SearchTextProperty, value); }
        }

        public static readonly DependencyProperty OriginalTextProperty =
            DependencyProperty.Register("OriginalText", typeof(string), typeof(HighlighterTextBlock), new PropertyMetadata(null, OnTextChanged));

        /// <summary>
        /// 显示的文字
        /// </summary>
        public string OriginalText
        {
            get { return (string)GetValue(OriginalTextProperty); }
            set { SetValue(OriginalTextProperty, value); }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HighlighterTextBlock block = (HighlighterTextBlock)d;
            string text = block.OriginalText ?? string.Empty;
            string search = block.SearchText;
            block.Inlines.Clear();
            int start = 0;
            // A null or empty search skips the loop, so the whole text becomes one plain run; an
            // empty search would otherwise match at every position without advancing.
            int index = string.IsNullOrEmpty(search) ? -1 : text.IndexOf(search, StringComparison.OrdinalIgnoreCase);
            while (index >= 0)
            {
                block.Inlines.Add(new Run(text.Substring(start, index - start)));
                block.Inlines.Add(new Bold(new Run(text.Substring(index, search.Length))));
                // Searching resumes after the match, so matches never overlap. Example: text
                // "abcABc" with search "bc" gives "a", bold "bc", "A", bold "Bc", then an empty
                // trailing run.
                start = index + search.Length;
                index = text.IndexOf(search, start, StringComparison.OrdinalIgnoreCase);
            }
            // Always appends the remainder, even when it is empty.
            block.Inlines.Add(new Run(text.Substring(start)));
        }
    }
}
