/*
 * Builds the EditStation view from its XAML; if loading fails, the exception is logged under the
 * view's name and rethrown, so construction still fails.
 */
using MightyViewer.ViewModels;
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;

namespace MightyViewer.Views
{
    /// <summary>
    /// Interaction logic for EditStation.xaml
    /// </summary>
    public partial class EditStation
    {
        private static readonly ILogger Logger = LogManager.GetLogger("EditStation");

        public EditStation()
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
                Logger.Error(e, "Error initialize EditStation");
                throw;
            }
        }
    }
}
