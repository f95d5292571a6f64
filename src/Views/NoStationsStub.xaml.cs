/*
 * Builds the NoStationsStub control from its XAML, logging any load failure under the control's
 * name before rethrowing it to the caller.
 */
using MightyViewer.ViewModels;
using NLog;
using System;
using System.Windows.Controls;

namespace MightyViewer.Views;

/// <summary>
/// Interaction logic for NoStationsStub.xaml
/// </summary>
public partial class NoStationsStub : UserControl
{
    private static readonly ILogger Logger = LogManager.GetLogger("NoStationsStub");
    public NoStationsStub()
    {
        ExecuteInitializeComponent();
    }

    private void ExecuteInitializeComponent()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error initialize NoStationsStub");
            throw;
        }
    }
}
