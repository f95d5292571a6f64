/*
 * Declares the group store as two live change sets keyed by an integer id, one of group models and
 * one of plain groups. It also declares group creation that reports an error text, update, removal
 * and lookup.
 */
using DynamicData;
using MightyViewer.Data;
using MightyViewer.Models;

namespace MightyViewer.Services
{
    public interface IGroupService
    {
        /// <summary>
        /// The enabled groups, each with its order.
        /// </summary>
        IObservable<IChangeSet<GroupModel, int>> ObservableGroupModels { get; }

        IObservable<IChangeSet<Group, int>> ObservableGroups { get; }

        (bool success, string error) CreateGroup(string groupName);

        void UpdateGroup(int groupId, Group group);

        void RemoveGroup(int groupId);

        bool TryGetGroup(int key, out Group? group, bool includeDisabled);
    }
}
