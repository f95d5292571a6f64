/*
 * Builds the desktops screen from two live streams. Enabled group models become group view models,
 * and shown station models become tile view models. Both are bound into collections, and the tiles
 * feed a live-sorted ListCollectionView. After every change set from either stream, each tile is
 * pointed at its group again, so sorting by group order keeps tiles in group order. A third
 * subscription tracks whether any station exists at all, shown or not.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DynamicData;
using DynamicData.Binding;
using MightyViewer.Data.State;
using MightyViewer.Log;
using MightyViewer.Models;
using MightyViewer.Services;
using MightyViewer.ViewModels.DesktopsList;
using MightyViewer.ViewModels.WorkstationsList;
using Prism.Mvvm;
using Prism.Regions;

namespace MightyViewer.ViewModels
{
    /// <summary>
    /// The desktops screen: a tile for every shown station, grouped by station group while
    /// GroupsDisplay is on; tile width and grouping are kept in the application state.
    /// </summary>
    public class DesktopsListViewModel : BindableBase, INavigationAware
    {
        private readonly IApplicationStateKeeper _stateKeeper;
        private readonly IRegionManager _regionManager;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ObservableCollectionExtended<MonitoringScreenViewModel> _screens = new();
        private readonly ObservableCollectionExtended<MonitoringScreenGroupViewModel> _groups = new();
        /// <summary>
        /// The group for tiles without a group id. It is never in _groups, so AssignGroups chooses
        /// it explicitly.
        /// </summary>
        private readonly MonitoringScreenGroupViewModel _zeroGroup;
        private bool _hasStations;
        private bool _isFullscreen;
        private int _maxScale;

        /// <summary>
        /// Read and cleared by the view once it is loaded.
        /// </summary>
        public bool switchToFullscreen;

        public DesktopsListViewModel(IStationsService stationsService, IGroupService groupService, IRegionManager regionManager,
            IApplicationStateKeeper stateKeeper, IWorkstationsListViewSource workstations, ILoggerFactory loggerFactory)
        {
            _stateKeeper = stateKeeper;
            _regionManager = regionManager;
            _loggerFactory = loggerFactory;
            Workstations = workstations;
            _zeroGroup = MonitoringScreenGroupViewModel.CreateZero(stationsService);

            // Each group model becomes a view model that is disposed when it leaves. Bind keeps
            // _groups in step, and AssignGroups runs again after each change set.
            groupService.ObservableGroupModels
                .Transform(model => new MonitoringScreenGroupViewModel(model, stationsService))
                .DisposeMany()
                .Bind(_groups)
                .Subscribe(_ => AssignGroups());

            // AutoRefresh re-evaluates the filter when a model's IsShown changes. Hiding a station
            // removes its tile and disposes the tile's view model, and showing it again creates a
            // fresh tile.
            stationsService.ObservableStationModels
                .AutoRefresh(sm => sm.IsShown)
                .Filter(sm => sm.IsShown)
                .Transform(CreateScreen)
                .DisposeMany()
                .Bind(_screens)
                .Subscribe(_ => AssignGroups());

            // Counts all stations, not just shown ones: a single hidden station still makes
            // HasStations true.
            stationsService.ObservableStationModels
                .QueryWhenChanged(query => query.Count > 0)
                .Subscribe(hasStations => HasStations = hasStations);

            // Live sorting and grouping make the view re-sort when a tile's Group or Order
            // changes, not only when tiles are added or removed.
            View = new ListCollectionView(_screens) { IsLiveSorting = true, IsLiveGrouping = true };
            // Tiles sort by group order, then by group id for equal orders, then by their own
            // Order. Example: group A (order 1, id 5) and group B (order 1, id 2) put B's tiles
            // first.
            View.SortDescriptions.Add(new SortDescription("Group.Order", ListSortDirection.Ascending));
            View.SortDescriptions.Add(new SortDescription("Group.Id", ListSortDirection.Ascending));
            View.SortDescriptions.Add(new SortDescription(nameof(MonitoringScreenViewModel.Order), ListSortDirection.Ascending));
            // Applies the stored GroupsDisplay value at startup.
            UpdateGrouping();
        }

        public event Action<int> MaxScaleChanged;

        public string Title => "Desktops";

        public ListCollectionView View { get; }

        public IWorkstationsListViewSource Workstations { get; }

        public bool HasStations
        {
            get => _hasStations;
            private set => SetProperty(ref _hasStations, value);
        }

        public bool IsFullscreen
        {
            get => _isFullscreen;
            set => SetProperty(ref _isFullscreen, value);
        }

        /// <summary>
        /// The width the tiles may fill.
        /// </summary>
        public int MaxScale
        {
            get => _maxScale;
            set
            {
                // SetProperty returns false for an equal value, so MaxScaleChanged fires only on a
                // real change.
                if (SetProperty(ref _maxScale, value))
                {
                    MaxScaleChanged?.Invoke(value);
                }
            }
        }

        /// <summary>
        /// The tile width.
        /// </summary>
        public int Scale
        {
            get => _stateKeeper.CurrentState.Scale;
            set
            {
                // Written without comparison, so setting the same value still raises
                // PropertyChanged.
                _stateKeeper.CurrentState.Scale = value;
                RaisePropertyChanged();
            }
        }

        public bool GroupsDisplay
        {
            get => _stateKeeper.CurrentState.GroupsDisplay;
            set
            {
                _stateKeeper.CurrentState.GroupsDisplay = value;
                RaisePropertyChanged();
                // Grouping is rebuilt on every set, even when the value is unchanged.
                UpdateGrouping();
            }
        }

        /// <summary>
        /// Always true, so Prism reuses this one instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A missing Fullscreen parameter gives null, which is not true, so the flag stays
            // false.
            switchToFullscreen = navigationContext.Parameters.GetValue<bool?>("Fullscreen") == true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private MonitoringScreenViewModel CreateScreen(StationModel model)
        {
            var screen = new MonitoringScreenViewModel(model, _loggerFactory);
            // Each tile's command requests are handed the region manager here, so tiles can
            // navigate without holding it themselves.
            screen.CommandRequests.Subscribe(request => request.NavigationCallback(_regionManager));
            return screen;
        }

        /// <summary>
        /// A tile without a group goes to the zero group. The Group setter stores the group's Id in
        /// the station, so a tile whose group is not among the enabled ones is left as it is.
        /// </summary>
        private void AssignGroups()
        {
            foreach (var screen in _screens)
            {
                // Example: a tile with GroupId 3 takes group 3 if it is present, a tile with a
                // null GroupId takes the zero group, and a tile with GroupId 7 and no group 7
                // keeps its previous Group.
                var group = _groups.FirstOrDefault(gr => gr.Id == screen.GroupId) ?? (screen.GroupId == null ? _zeroGroup : null);
                if (group != null) screen.Group = group;
            }
        }

        private void UpdateGrouping()
        {
            // Clearing first means switching off leaves a flat list, and switching on never stacks
            // two descriptions.
            View.GroupDescriptions.Clear();
            if (GroupsDisplay)
            {
                // The grouping key is each tile's Group object, so group headers come from the
                // group view models.
                View.GroupDescriptions.Add(new PropertyGroupDescription(nameof(MonitoringScreenViewModel.Group)));
            }
        }
    }
}
