/*
 * Code-behind for a modal URL dialog. Url reads and writes the text box directly, and the two
 * buttons set DialogResult to false or true, which becomes the result returned by ShowDialog.
 */
using System.Windows;

namespace AlveTo.Gui.Windows;

public partial class GameUrlModalWindow
{
    public GameUrlModalWindow()
    {
        InitializeComponent();
    }

    public string Url
    {
        get => UrlTextBox.Text;
        set => UrlTextBox.Text = value;
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void AddButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
