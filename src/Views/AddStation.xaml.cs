/*
 * Code-behind for the AddStation view: it builds the XAML and logs any exception raised during
 * component initialization, then rethrows it.
 */
using System.Windows.Controls;
using NLog;

namespace MightyViewer.Views
{
    public partial class AddStation
    {
        #region PrivateMembers
        private static readonly ILogger Logger = LogManager.GetLogger("AddStation");
        #endregion
        
        public AddStation()
        {
            ExecuteInitializeComponent();
        }
        
        #region PrivateMethods
        private void ExecuteInitializeComponent()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error initialize AddStation");
                throw;
            }
        }
        #endregion
    }
}
