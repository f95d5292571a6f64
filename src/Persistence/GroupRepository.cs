/*
 * Stores groups in the "groups" collection, keyed by Id. GetAll returns a list filled at the time
 * of the call, not a live query.
 */
using LiteDB;
using MightyViewer.Data;

namespace MightyViewer.Persistence
{
    public interface IGroupRepository
    {
        IEnumerable<Group> GetAll();

        void AddStationGroup(Group group);

        void UpdateStationGroup(int groupId, Group group);

        void RemoveStationGroup(int groupId);
    }

    public class GroupRepository : IGroupRepository
    {
        public const string CollectionName = "groups";
        private readonly ILiteCollection<Group> _groups;

        public GroupRepository(ILiteDatabase database)
        {
            _groups = database.GetCollection<Group>(CollectionName);
        }

        public IEnumerable<Group> GetAll() => _groups.FindAll().ToList();

        /// <summary>
        /// The database gives the group its new Id.
        /// </summary>
        public void AddStationGroup(Group group) => _groups.Insert(group);

        /// <summary>
        /// Replaces the document stored under groupId with the given group; nothing is added when
        /// no document has that key.
        /// </summary>
        public void UpdateStationGroup(int groupId, Group group) => _groups.Update(groupId, group);

        public void RemoveStationGroup(int groupId) => _groups.Delete(groupId);
    }
}
