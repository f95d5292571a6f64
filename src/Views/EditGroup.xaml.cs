/*
 * Builds the EditGroup view from its XAML; a load failure is logged under the view's name and then
 * rethrown, so creating the view still fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NLog;

namespace MightyViewer.Views
{
    /// <summary>
    /// Interaction logic for EditGroup.xaml
    /// </summary>
    public partial class EditGroup
    {
        private static readonly ILogger Logger = LogManager.GetLogger("EditGroup");

        public EditGroup()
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
                Logger.Error(e, "Error initialize EditGroup");
                throw;
            }
        }
    }
}
