/*
 * Code-behind for the AddGroup view: it builds the XAML and logs any failure during component
 * initialization before rethrowing it.
 */
using System.Windows.Controls;
using NLog;

namespace MightyViewer.Views
{
    public partial class AddGroup
    {
        #region PrivateMembers
        private static readonly ILogger Logger = LogManager.GetLogger("AddGroup");
        #endregion

        public AddGroup()
        {
            ExecuteInitializeComponent();
        }

        #region PrivateMethods
        /// <summary>
        /// The exception is rethrown unchanged after logging, so the caller still sees the
        /// construction fail.
        /// </summary>
        private void ExecuteInitializeComponent()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error initialize AddGroup");
                throw;
            }
        }
        #endregion
    }
}
