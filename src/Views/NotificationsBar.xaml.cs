/*
 * Builds the NotificationsBar from its XAML; if loading fails, the exception is logged under the
 * bar's name and rethrown, so construction still fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NLog;

namespace MightyViewer.Views
{
    /// <summary>
    /// Interaction logic for NotificationsBar.xaml
    /// </summary>
    public partial class NotificationsBar
    {
        private static readonly ILogger Logger = LogManager.GetLogger("NotificationsBar");

        public NotificationsBar()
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
                Logger.Error(e, "Error initialize NotificationsBar");
                throw;
            }
        }
    }
}
