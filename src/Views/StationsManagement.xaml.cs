/*
 * Runs InitializeComponent and, if it throws, logs the exception before rethrowing, so load
 * failures are recorded and still propagate.
 */
using System;
using NLog;

namespace MightyViewer.Views;

public partial class StationsManagement
{
    private static readonly ILogger Logger = LogManager.GetLogger("StationsManagement");

    public StationsManagement()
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
            Logger.Error(e, "Error initialize StationsManagement");
            throw;
        }
    }
}
