/*
 * Calls InitializeComponent inside a try block that logs any failure under the "WorkstationList"
 * logger and then rethrows it, so construction still fails but the cause is recorded.
 */
using NLog;

namespace MightyViewer.Views
{
    public partial class WorkstationList
    {
        #region PrivateMembers
        private static readonly ILogger Logger = LogManager.GetLogger("WorkstationList");
        #endregion

        public WorkstationList()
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
                Logger.Error(ex, "Error initialize WorkstationList");
                throw;
            }
        }
        #endregion
    }
}
