/*
 * Exposes three shell commands, each built by Helper.CreateNavigateCommand from the region
 * manager, the "ShellTabs" region name and one relative URI: DesktopsRegion, StationsManagement or
 * SettingsRegion.
 */
using System;
using System.Windows.Input;
using MightyViewer.Services;
using Prism.Regions;

namespace MightyViewer.ViewModels
{
    public class ShellViewModel
    {
        public ShellViewModel(IRegionManager regionManager)
        {
            ShowDesktopsCommand = Helper.CreateNavigateCommand(regionManager, "ShellTabs", new Uri("DesktopsRegion", UriKind.Relative));
            ShowStationsCommand = Helper.CreateNavigateCommand(regionManager, "ShellTabs", new Uri("StationsManagement", UriKind.Relative));
            ShowSettingsCommand = Helper.CreateNavigateCommand(regionManager, "ShellTabs", new Uri("SettingsRegion", UriKind.Relative));
        }

        public ICommand ShowDesktopsCommand { get; }

        public ICommand ShowStationsCommand { get; }

        public ICommand ShowSettingsCommand { get; }
    }
}
