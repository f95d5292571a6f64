/*
 * Carries a station id, a command string and a region-manager navigation callback.
 */
using System;
using Prism.Regions;

namespace MightyViewer.ViewModels.DesktopsList
{
    public record StationCommandRequest
    {
        public int StationId { get; init; }

        public string Command { get; init; }

        public Action<IRegionManager> NavigationCallback { get; init; }
    }
}
