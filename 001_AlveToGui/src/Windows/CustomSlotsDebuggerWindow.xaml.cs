/*
 * Code-behind for the custom slots debugger window. A double-click inside a rich text box selects
 * the whole stretch of non-whitespace around the caret instead of the default word selection.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using HandyControl.Controls;

namespace AlveTo.Gui.Windows
{
    public partial class CustomSlotsDebuggerWindow : Window
    {
        public CustomSlotsDebuggerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The search looks only at text within the caret's current run. For example, with the
        /// caret at abc|def ghi, backText is abc and the right-to-left match ends at its end, so
        /// start moves back 3. forwardText is def ghi and matches def at 0, so end moves forward 3
        /// and abcdef is selected. A caret just after a space leaves start in place. e.Handled
        /// blocks the default selection.
        /// </summary>
        private void VariableTextBox_OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is RichTextBox richTextBox)
            {
                var start = richTextBox.CaretPosition;
                var end = start;

                var pattern = @"[^\s]+";

                var backText = start.GetTextInRun(LogicalDirection.Backward);
                var match = Regex.Match(backText, pattern, RegexOptions.RightToLeft);
                if (match.Success && match.Index + match.Value.Length == backText.Length)
                {
                    start = start.GetPositionAtOffset(-backText.Length + match.Index);
                }

                var forwardText = end.GetTextInRun(LogicalDirection.Forward);
                match = Regex.Match(forwardText, pattern);
                if (match.Success && match.Index == 0)
                {
                    end = end.GetPositionAtOffset(match.Value.Length, LogicalDirection.Forward);
                }

                richTextBox.Selection.Select(start, end);
            }

            e.Handled = true;
        }
    }
}
