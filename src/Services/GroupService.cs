/*
 * Loads groups from the repository into a DynamicData cache keyed by id, and exposes two streams
 * from it: the raw groups, and enabled groups as ordered GroupModel objects bound into a private
 * list. Each write calls the repository first and touches the cache only after that call returns.
 * Changing Enabled on a cached group feeds back into UpdateGroup, which persists it, while the
 * filtered stream adds or drops the matching model. GetOrder assigns model orders from the bound
 * list and the last order it handed out.
 */
using System;
using System.Linq;
using DynamicData;
using DynamicData.Binding;
using GlavSoft.UI.WPF.Data;
using MightyViewer.Data;
using MightyViewer.Log;
using MightyViewer.Models;
using MightyViewer.Persistence;

namespace MightyViewer.Services
{
    internal class GroupService : IGroupService
    {
        readonly IGroupRepository _groupRepository;
        readonly SourceCache<Group, int> _groupsCache;
        private readonly IAppLogger _localLogger;
        private readonly ObservableCollectionExtended<GroupModel> _groupModels = new();
        /// <summary>
        /// Starts at -1 so the first order given is 0, and it never decreases, so orders of removed
        /// models are not reused.
        /// </summary>
        private int _lastOrder = -1;

        public GroupService(IGroupRepository groupRepository, ILoggerFactory loggerFactory)
        {
            _localLogger = loggerFactory.GetLogger(nameof(GroupService));

            _groupRepository = groupRepository;
            // ToDictionary throws if the repository returns two groups with the same id.
            var initialCollection = _groupRepository.GetAll().ToDictionary(gr => gr.Id);
            _groupsCache = new SourceCache<Group, int>(gr => gr.Id);
            _groupsCache.AddOrUpdate(initialCollection.Values);

            ObservableGroups = _groupsCache.Connect();

            // Passing true also emits each group's current value on subscribe, so every loaded
            // group is written back once through UpdateGroup.
            ObservableGroups.WhenPropertyChanged(gr => gr.Enabled, true).Subscribe(gr =>
            {
                UpdateGroup(gr.Sender.Id, gr.Sender);
            });

            // AutoRefresh re-runs the filter when Enabled changes, so disabling a group removes
            // and disposes its model, and re-enabling it builds a new model that gets a fresh
            // order.
            ObservableGroupModels = _groupsCache
                .Connect()
                .AutoRefresh(gr => gr.Enabled)
                .Filter(gr => gr.Enabled)
                .Transform(gr => new GroupModel(gr)
                {
                    Order = GetOrder(gr)
                })
                .DisposeMany()
                .Bind(_groupModels);
        }

        private int GetOrder(Group group)
        {
            if (_groupModels is null || _groupModels.Count == 0)
            {
                return ++_lastOrder;
            }

            // Transform runs before Bind, so the groups of one change set are not in the list yet:
            // each new one also goes after the order given last. An already present id keeps its
            // order.
            var identical = _groupModels.FirstOrDefault(model => model.Id == group.Id);

            if (identical is not null)
            {
                return identical.Order;
            }

            var knownModels = _groupModels.Where(groupModel => groupModel.Order != int.MaxValue).ToArray();

            if (!knownModels.Any())
            {
                return ++_lastOrder;
            }

            // New models go after the highest known order, or after the order given last if that
            // is higher; int.MaxValue entries are ignored. Orders 0, 1, 5 and MaxValue give 6 when
            // no higher order was given before.
            return _lastOrder = Math.Max(knownModels.Max(groupModel => groupModel.Order), _lastOrder) + 1;
        }

        public IObservable<IChangeSet<GroupModel, int>> ObservableGroupModels { get; }

        public IObservable<IChangeSet<Group, int>> ObservableGroups { get; }

        public (bool success, string error) CreateGroup(string groupName)
        {
            try
            {
                var newGroup = new Group { Name = groupName };
                // The name check ignores case and includes disabled groups; on a clash the
                // repository is never called.
                if (_groupsCache.Items.Any(gr => gr.Name.Equals(groupName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return (false, "The group name must be unique!");
                }
                // If this throws, the cache is left unchanged and the exception message is
                // returned as the error.
                _groupRepository.AddStationGroup(newGroup);
                _localLogger.Trace($"Updating cache with group: {newGroup.ToTrace()}");
                _groupsCache.AddOrUpdate(newGroup);
                return (true, null);
            }
            catch (Exception e)
            {
                _localLogger.Error($"Some error occurred while creating group: {e.Message}", e);
                return (false, e.Message);
            }
        }

        public void UpdateGroup(int groupId, Group group)
        {
            _groupRepository.UpdateStationGroup(groupId, group);
            var groupOption = _groupsCache.Lookup(groupId);
            // The repository is updated even when the id is not cached; the cache is then left
            // alone.
            if (!groupOption.HasValue) return;
            _localLogger.Trace($"Updating cache with group: {group.ToTrace()}");
            // Values are set on the cached object instead of replacing it, so AutoRefresh sees the
            // Enabled change.
            groupOption.Value.Name = group.Name;
            groupOption.Value.Enabled = group.Enabled;
        }

        public void RemoveGroup(int groupId)
        {
            _groupRepository.RemoveStationGroup(groupId);
            _localLogger.Trace($"Removing group from cache with id: {groupId}");
            _groupsCache.RemoveKey(groupId);
        }

        public bool TryGetGroup(int key, out Group? group, bool includeDisabled)
        {
            group = null;
            var lookupOptional = _groupsCache.Lookup(key);
            if (!lookupOptional.HasValue) return false;
            group = lookupOptional.Value;
            // A disabled group returns false unless includeDisabled is set, yet the out parameter
            // still holds it.
            return includeDisabled || group.Enabled;
        }
    }
}
