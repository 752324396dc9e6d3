/*
 * Fits the variable source editor window to its DataContext. When loaded, a web source gets a
 * fixed 500×300 size and the web title, while a condition source gets only the condition title.
 * When closing, a DataContext that implements IErrorHolder and reports an error makes the window
 * ask for confirmation first.
 */
using System.ComponentModel;
using System.Windows;
using AlveTo.Gui.Services.Interfaces;
using AlveTo.Gui.ViewModels.CustomSlots;

namespace AlveTo.Gui.Windows
{
    public partial class VariableSourceEditorWindow
    {
        public VariableSourceEditorWindow()
        {
            InitializeComponent();
        }

        private void VariableSourceEditorWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is WebVariableSourceViewModel)
            {
                Width = 500;
                Height = 300;
                Title = Properties.Langs.Lang.VariableSourceEditorWindowWebTitle;
            }
            else if (DataContext is ConditionVariableSourceViewModel)
            {
                // Any other DataContext type keeps the size and title set in XAML.
                Title = Properties.Langs.Lang.VariableSourceEditorWindowConditionTitle;
            }
        }

        private void VariableSourceEditorWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // The prompt appears only when there is an error to warn about. Otherwise the window
            // closes without asking.
            if (DataContext is IErrorHolder holder && !string.IsNullOrEmpty(holder.ErrorString))
            {
                if (HandyControl.Controls.MessageBox.Show(Properties.Langs.Lang.VariableSourceEditorSourceErrorNotify,
                    Properties.Langs.Lang.VariableSourceEditorSourceErrorNotifyTitle, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    // Any answer other than Yes cancels the close, so the window stays open for
                    // the error to be corrected.
                    e.Cancel = true;
                }
            }
        }
    }
}
