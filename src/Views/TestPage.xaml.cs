/*
 * Code-behind for TestPage: it initializes the XAML, logging and rethrowing any initialization
 * error.
 */
using NLog;

namespace MightyViewer.Views;

public partial class TestPage
{
    private static readonly ILogger Logger = LogManager.GetLogger("TestPage");
    
    public TestPage()
    {
        ExecuteInitializeComponent();
    }
    
    private void ExecuteInitializeComponent()
    {
        try
        {
            InitializeComponent();
        } catch (Exception ex)
        {
            Logger.Error(ex, "Error initialize TestPage");
            throw;
        }
    }
}
