using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Data;
using DynamicData;
using DynamicData.Binding;
using GongSolutions.Wpf.DragDrop;
using MightyViewer.Log;
using MightyViewer.Models;
using MightyViewer.Services;
using MightyViewer.ViewModels.DesktopsList;
using Prism.Regions;

namespace MightyViewer.ViewModels.WorkstationsList;

/// <summary>
/// Builds the grouped, sorted station list: group headers come from the group service plus one
/// fixed zero group, items wrap station models, and show/hide state is kept in step between items
/// and their group.
/// </summary>
internal class WorkstationsListViewSource : IWorkstationsListViewSource, IDropTarget
{
    private readonly CollectionViewSource _viewSource;

    private readonly IRegionManager _regionManager;
    private readonly ILoggerFactory _loggerFactory;

    public ObservableCollectionExtended<WorkstationsPanelItem> Items { get; } = new();
    public ObservableCollectionExtended<WorkstationsPanelGroupItem> Groups { get; } = new();
    /// <summary>
    /// Holds every station whose group id is null or matches no known group, so an item always has
    /// a group to bind to.
    /// </summary>
    public WorkstationsPanelGroupItem ZeroGroup { get; } = WorkstationsPanelGroupItem.CreateZero();
    public ICollectionView View => _viewSource.View;

    public WorkstationsListViewSource(IGroupService groupService, IStationsService stationsService, IRegionManager regionManager, ILoggerFactory loggerFactory)
    {
        _loggerFactory = loggerFactory;
        _regionManager = regionManager;

        var staticGroup = new WorkstationsPanelGroupItem[] { ZeroGroup };
        // The zero group is merged in as a one-item change set so it appears in Groups beside the
        // service groups under the same key.
        var staticGroupChangeSet = staticGroup.AsObservableChangeSet(g => g.Id, true);

        var dynamicGroupItems = groupService.ObservableGroupModels
                                    .Transform(gr => new WorkstationsPanelGroupItem(gr), true);

        dynamicGroupItems.Merge(staticGroupChangeSet)
            .Bind(Groups)
            .Subscribe();

        // DisposeMany disposes each item when it leaves the cache, and SubscribeMany drops that
        // item's command subscription at the same time.
        var itemsObs = stationsService.ObservableStationModels
                        .Transform(CreateItem)
                        .DisposeMany()    // now the sequence is IObservable<IChangeSet<WorkstationsPanelItem, TKey>>
                        .SubscribeMany(item => item.CommandRequests.Subscribe(OnCommandRequest))
                        .AsObservableCache();

        itemsObs.Connect()
                .Bind(Items)
                .Subscribe();

        // A station moved to another group only changes GroupId on the model, so the item's group
        // reference has to be re-resolved here.
        stationsService.ObservableStationModels
            .WhenPropertyChanged(sm => sm.GroupId)
            .Subscribe(OnStationGroupIdUpdated);

        Groups.ToObservableChangeSet(gr => gr.Id)
            .WhenPropertyChanged(gr => gr.AreStationsShown)
            .Subscribe(OnGroupIsShownChanged);

        Items.ToObservableChangeSet(item => item.Id)
             .WhenPropertyChanged(item => item.IsShown)
             .Subscribe(OnItemIsShownChanged);

        _viewSource = CreateItemsSource();
    }

    /// <summary>
    /// Null or unknown ids fall back to ZeroGroup, so the result is never null.
    /// </summary>
    public WorkstationsPanelGroupItem GetGroup(int? groupId)
    {
        var group = groupId is { } gid
            ? Groups.FirstOrDefault(gr => gr.Id == gid) ?? ZeroGroup
            : ZeroGroup;

        return group;
    }

    private void OnCommandRequest(StationCommandRequest request)
    {
        switch (request.Command)
        {
            case "EditStationCommand":
            case "ShowRemoteScreenCommand":
                request.NavigationCallback(_regionManager);
                break;
        }
    }

    private void OnItemIsShownChanged(PropertyValue<WorkstationsPanelItem, bool> update)
    {
        var group = GetGroup(update.Sender.GroupId);

        // Hiding one station is enough to mark the group as not fully shown, with no need to scan
        // the rest.
        if (update.Value == false)        // it was hidden
        {
            group.SetGroupVisualShownState(false);
        }
        else
        {
            // The zero group collects stations whose group id is null or matches no known group;
            // any other group matches on its own id.
            var hasInvisibleItems = Items
                .Where(item => group.NoGroup ? GetGroup(item.GroupId).NoGroup : item.GroupId == group.Id)
                .Any(item => item.IsShown == false);

            group.SetGroupVisualShownState(!hasInvisibleItems);
        }
    }

    /// <summary>
    /// Showing or hiding a group pushes the value to every station in it, and each change then
    /// comes back through OnItemIsShownChanged.
    /// </summary>
    private void OnGroupIsShownChanged(PropertyValue<WorkstationsPanelGroupItem, bool> update)
    {
        var sender = update.Sender;
        foreach (var item in sender.NoGroup ? Items.Where(item => GetGroup(item.GroupId).NoGroup) : Items.Where(item => item.GroupId == sender.Id))
        {
            item.IsShown = update.Value;
        }
    }

    private WorkstationsPanelItem CreateItem(StationModel model)
    {
        var itemVm = new WorkstationsPanelItem(model, _loggerFactory);
        // Items are built before the group is known to Groups only when the id has no match, in
        // which case they land in ZeroGroup.
        itemVm.SetGroup(GetGroup(model.GroupId));
        return itemVm;
    }

    private void OnStationGroupIdUpdated(PropertyValue<StationModel, int?> value)
    {
        Items
            .FirstOrDefault(vm => vm.Id == value.Sender.Id)
            ?.SetGroup(GetGroup(value.Value));

        // Suspending and at once resuming notifications makes the collection raise a reset, so the
        // view regroups the moved item.
        using (Items.SuspendNotifications())
        { }
    }

    private CollectionViewSource CreateItemsSource()
    {
        // GroupNames is filled in sorted group order by the adapter, which fixes the order of the
        // group headers in the view.
        var propertyGroupDescription = new PropertyGroupDescription("Group");
        var groupingHeadersAdapter = new GroupingHeadersAdapter(propertyGroupDescription.GroupNames);

        Groups.ToObservableChangeSet(gr => gr.Id)
            .AutoRefresh(gr => gr.Order)
            .Sort(SortExpressionComparer<WorkstationsPanelGroupItem>.Ascending(g => g.Order)
                                                  .ThenByAscending(g => g.Id))
            .Adapt(groupingHeadersAdapter)
            .Subscribe();

        // Live grouping and sorting re-place an item when its Group or Order property changes,
        // without rebuilding the view.
        var cs = new CollectionViewSource
        {
            IsLiveGroupingRequested = true,
            IsLiveSortingRequested = true,
            Source = Items,
            GroupDescriptions = { propertyGroupDescription }
        };
        // Sorting by Group first keeps items contiguous inside their group header; Order and then
        // Id sort within it.
        cs.SortDescriptions.Add(new SortDescription("Group", ListSortDirection.Ascending));
        cs.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
        cs.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));

        return cs;
    }

    public void DragOver(IDropInfo dropInfo)
    {
        DragDrop.DefaultDropHandler.DragOver(dropInfo);
    }

    public void Drop(IDropInfo dropInfo)
    {
        DragDrop.DefaultDropHandler.Drop(dropInfo);
    }

    /// <summary>
    /// This class mirrors the processing described in the tutorial "Part 3: LiveShaping Integration":
    /// https://www.reactiveui.net/learn/reactiveui-and-dynamicdata/using-dynamicdata-with-reactiveui/part-3-liveshaping-integration.html
    ///
    /// 1. When a Group is added, then we insert it into the collection at the position corresponding to the sort.
    /// 2. When the Group is removed, we remove it from the collection.
    /// 3. When the Group Order is updated, then we re-insert it into the collection at the new index.
    /// 4. When the Group Id is updated, we remove the old Group Item and insert a new Group Item in its position.
    /// </summary>
    private class GroupingHeadersAdapter : ISortedChangeSetAdaptor<WorkstationsPanelGroupItem, int>
    {
        private readonly ObservableCollection<object> _target;

        public GroupingHeadersAdapter(ObservableCollection<object> target)
        {
            _target = target;
        }

        /// <summary>
        /// Indexes in the change set refer to the sorted list, so they apply directly to GroupNames
        /// as long as it only changes here.
        /// </summary>
        public void Adapt(ISortedChangeSet<WorkstationsPanelGroupItem, int> updates)
        {
            foreach (var update in updates)
            {
                switch (update.Reason)
                {
                    // Just add it as normal.
                    case ChangeReason.Add:
                        _target.Insert(update.CurrentIndex, update.Current);
                        break;

                    // Remove it as normal.
                    case ChangeReason.Remove:
                        _target.RemoveAt(update.CurrentIndex);
                        break;

                    // Data for the ID may have changed, which means the source is removing
                    // the old and inserting a new one, so we just remove and insert at the appropriate index.
                    case ChangeReason.Update:
                        _target.RemoveAt(update.PreviousIndex);
                        _target.Insert(update.CurrentIndex, update.Current);
                        break;

                    // In case re-ordering may have occurred (i.e. our sort order has changed).
                    // Remember, by default LiveShaping only updates the group position container.
                    // This does that, so remove then insert.
                    case ChangeReason.Moved:
                        _target.RemoveAt(update.PreviousIndex);
                        _target.Insert(update.CurrentIndex, update.Current);
                        break;
                }
            }
        }
    }
}
