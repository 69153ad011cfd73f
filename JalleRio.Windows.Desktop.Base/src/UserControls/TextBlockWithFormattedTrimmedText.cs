using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalleRio.Windows.Desktop.UserControls
{
    /// <summary>
    /// A one-line text block showing <see cref="Format"/> filled with <see cref="TrimmedText"/>,
    /// where only the filled-in part is shortened (with an ellipsis) when the line does not fit,
    /// e.g. "Export “A very long presentation ti…” to a portable file".
    /// </summary>
    public class TextBlockWithFormattedTrimmedText : TextBlock
    {
        private const string Ellipsis = "\u2026";

        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register(
            nameof(Format), typeof(string), typeof(TextBlockWithFormattedTrimmedText),
            new PropertyMetadata("{0}", OnTextPartChanged));

        public static readonly DependencyProperty TrimmedTextProperty = DependencyProperty.Register(
            nameof(TrimmedText), typeof(string), typeof(TextBlockWithFormattedTrimmedText),
            new PropertyMetadata(null, OnTextPartChanged));

        public TextBlockWithFormattedTrimmedText()
        {
            TextWrapping = TextWrapping.NoWrap;
            SizeChanged += (sender, e) =>
            {
                if (e.WidthChanged)
                {
                    UpdateText();
                }
            };
        }

        /// <summary>
        /// A composite format string with one placeholder, {0}.
        /// </summary>
        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        /// <summary>
        /// The part put into the placeholder, shortened as far as needed to fit the width.
        /// </summary>
        public string TrimmedText
        {
            get => (string)GetValue(TrimmedTextProperty);
            set => SetValue(TrimmedTextProperty, value);
        }

        private static void OnTextPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextBlockWithFormattedTrimmedText)d).UpdateText();
        }

        private void UpdateText()
        {
            // Without a text to trim the block is an ordinary text block (its Text set or bound).
            if (TrimmedText == null)
            {
                return;
            }

            var format = Format ?? "{0}";
            var text = string.Format(format, TrimmedText);
            var availableWidth = ActualWidth - Padding.Left - Padding.Right;
            if (availableWidth > 0 && !Fits(text, availableWidth))
            {
                // The longest prefix of TrimmedText that fits with the ellipsis, by binary search.
                int fitting = 0, tooLong = TrimmedText.Length;
                while (tooLong - fitting > 1)
                {
                    var middle = (fitting + tooLong) / 2;
                    if (Fits(string.Format(format, TrimmedText.Substring(0, middle) + Ellipsis), availableWidth))
                    {
                        fitting = middle;
                    }
                    else
                    {
                        tooLong = middle;
                    }
                }

                text = string.Format(format, TrimmedText.Substring(0, fitting) + Ellipsis);
            }

            Text = text;
        }

        private bool Fits(string text, double width)
        {
            var formattedText = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
            return formattedText.WidthIncludingTrailingWhitespace <= width;
        }
    }
}
