/*
 * Turns a string with color and line-break codes into WPF inlines, rebuilding the span each time
 * SourceText changes. Each pass finds the first tag, adds the text before it, then inserts a line
 * break, ends the open color or starts a new one. Colored text gathers in a pending Span, which is
 * appended when its color ends, another color starts or the text runs out.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace AlveTo.Gui.Controls {
    /// <summary> 
    /// WarcraftFormatedText
    /// </summary> 
    class WarcraftFormatedText : Span {

        #region SourceText 

        public static readonly DependencyProperty SourceTextProperty = DependencyProperty.Register(
            "SourceText",
            typeof(string),
            typeof(WarcraftFormatedText),
            new PropertyMetadata(null, SourceTextChangedCallback)
        );

        private static void SourceTextChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var div = (WarcraftFormatedText)d;
            div.UpdateString();
        }

        public string SourceText {
            get => (string)GetValue(SourceTextProperty);
            set => SetValue(SourceTextProperty, value);
        }
        #endregion //SourceText
        private void UpdateString() {
            Inlines.Clear();

            if(SourceText == null) {
                return;
            }

            var text = SourceText;

            Span currentColor = null;
            while (text.Length > 0) {
                var firstTag = GetFirstTag(text);
                var inlinesToAdd = currentColor != null ? currentColor.Inlines : Inlines;
                if(firstTag == null) {
                    inlinesToAdd.Add(text);
                    break;
                }
                // The regex returns the leftmost tag, so the first ordinal occurrence of its exact
                // text is that same match.
                var beforeTag = text.Substring(0, text.IndexOf(firstTag, StringComparison.Ordinal));
                text = text.Substring(beforeTag.Length + firstTag.Length);
                if(beforeTag.Length > 0) {
                    inlinesToAdd.Add(beforeTag);
                }
                if(firstTag == "|n") {
                    inlinesToAdd.Add(new LineBreak());
                    continue;
                }
                // Only the exact lowercase |r and |n are acted on; |r with no open color, and the
                // uppercase |R or |N that the case-insensitive regex also matches, are removed
                // with no output.
                if(firstTag == "|r" && currentColor != null) {
                    Inlines.Add(currentColor);
                    currentColor = null;
                    continue;
                }
                // Example: |cFFFF0000 gives Substring(4) = FF0000, so the brush is #FF0000, red;
                // the two hex digits right after |c are discarded.
                if(firstTag.ToLower().StartsWith("|c")) {
                    // A new color first closes the open one, so colors never nest.
                    if(currentColor != null) {
                        Inlines.Add(currentColor);
                    }
                    var brushConverter = new BrushConverter();
                    currentColor = new Span {
                        Foreground = (Brush)brushConverter.ConvertFrom("#" + firstTag.Substring(4))
                    };
                }
            }
            // A color still open when the text ends is appended as well.
            if(currentColor != null) {
                Inlines.Add(currentColor);
            }
        }

        /// <summary>
        /// Returns the matched tag text, or null when there is no tag.
        /// </summary>
        private string GetFirstTag(string str) {
            // A |c followed by fewer than eight hex digits doesn't match, so it stays as plain
            // text.
            var regex = new Regex(
                "(\\|r)|(\\|n)|(\\|c[0-9A-F]{8})"
                , RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            var match = regex.Match(str);
            return !match.Success ? null : match.Value;
        }

        private class ColorTagSettings {
            public Brush Color { get; set; }
            public Span Child { get; set; }
        }
    }
}
