using System.Windows;

namespace MightyViewer.Dialogs;

/// <summary>
/// Asks to confirm removing all stations; OK gives DialogResult true.
/// </summary>
public partial class RemoveStationsDialog
{
    public RemoveStationsDialog()
    {
        InitializeComponent();
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
