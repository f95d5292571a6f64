/*
 * Holds one group of stations for the desktops list, with a live Stations collection of the
 * stations that are shown and belong to this group. The public constructor wraps a GroupModel and
 * re-raises its property changes under the same names. CreateZero builds an entry with no model
 * and Id -1, which collects the stations whose GroupId is null. Equality and hashing use only Id.
 * Dispose detaches the model handler and ends the collection subscription.
 */
using DynamicData;
using DynamicData.Binding;
using MightyViewer.Models;
using MightyViewer.Services;
using Prism.Mvvm;
using System;

namespace MightyViewer.ViewModels.DesktopsList
{
    /// <summary>
    /// Each instance owns a subscription into the shared station stream, so Dispose must be called
    /// when the group is dropped.
    /// </summary>
    public sealed class MonitoringScreenGroupViewModel : BindableBase, IDisposable
    {
        private readonly GroupModel _group;
        private readonly IDisposable _subscription;
        private int _order;

        public MonitoringScreenGroupViewModel(GroupModel group, IStationsService stationsService)
            : this(group.Id, stationsService)
        {
            _group = group;

            group.PropertyChanged += OnModelPropertyChanged;
        }

        private bool _isExpanded = true;

        /// <summary>
        /// Filled and kept current by the subscription set up in the private constructor; it is
        /// never written directly.
        /// </summary>
        public ObservableCollectionExtended<StationModel> Stations { get; } =
             new();

        private MonitoringScreenGroupViewModel(int id, IStationsService stationsService)
        {
            Id = id;

            // AutoRefresh re-runs the filter when IsShown or GroupId changes on a station, so a
            // regrouped station leaves one group's Stations and joins another's. A null GroupId is
            // compared as -1, so ungrouped stations land in the group made by CreateZero.
            _subscription = stationsService.ObservableStationModels
                .AutoRefresh(sm => sm.IsShown)
                .AutoRefresh(sm => sm.GroupId)
                .Filter(sm => sm.IsShown && (sm.GroupId ?? -1) == Id)
                .Bind(Stations)
                .Subscribe();
        }

        public int Id { get; }

        /// <summary>
        /// The no-model entry has no name of its own and shows a fixed placeholder instead.
        /// </summary>
        public string Name => _group?.Name ?? "<no group>";

        public int Order
        {
            // Without a model the value is int.MaxValue, so an ascending sort puts the no-group
            // entry after every real group.
            get => _group?.Order ?? int.MaxValue;
            set
            {
                // The getter reads the model, not _order. A value set here is visible through
                // Order only when a model exists to receive it.
                SetProperty(ref _order, value);
                if (_group != null)
                {
                    _group.Order = value;
                }
            }
        }

        public bool NoGroup => _group == null;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// Two instances wrapping the same group id compare equal even if their model objects
        /// differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is MonitoringScreenGroupViewModel other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return $"Group #{Id}: {Name}";
        }

        public void Dispose()
        {
            if (_group != null)
            {
                _group.PropertyChanged -= OnModelPropertyChanged;
            }

            _subscription?.Dispose();
        }

        /// <summary>
        /// Uses Id -1 to match the -1 that the station filter substitutes for a null GroupId.
        /// </summary>
        public static MonitoringScreenGroupViewModel CreateZero(IStationsService stationsService)
        {
            return new MonitoringScreenGroupViewModel(-1, stationsService);
        }

        /// <summary>
        /// Forwards the model's property name unchanged, so a view-model property with the same
        /// name, such as Name or Order, is refreshed.
        /// </summary>
        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            RaisePropertyChanged(args.PropertyName);
        }
    }
}
