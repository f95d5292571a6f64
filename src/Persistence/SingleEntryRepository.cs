using LiteDB;

namespace MightyViewer.Persistence
{
    public interface ISingleEntryRepository<T> where T : new()
    {
        T GetData(bool forced = false);

        void UpdateData(T data);

        void ResetCache();
    }

    /// <summary>
    /// Keeps one document of T in its own collection and caches the instance, so that every
    /// consumer reads and changes the same object until the cache is reset.
    /// </summary>
    public class SingleEntryRepository<T> : ISingleEntryRepository<T> where T : new()
    {
        private static readonly BsonValue EntryId = new(1);
        private readonly ILiteCollection<T> _collection;
        private T _cached;

        public SingleEntryRepository(ILiteDatabase database)
        {
            _collection = database.GetCollection<T>(typeof(T).Name);
        }

        /// <summary>
        /// A forced read reloads the entry; with none stored a new T is returned.
        /// </summary>
        public T GetData(bool forced = false)
        {
            if (_cached != null && !forced) return _cached;
            _cached = _collection.FindById(EntryId) ?? new T();
            return _cached;
        }

        public void UpdateData(T data)
        {
            _collection.Upsert(EntryId, data);
            _cached = data;
        }

        public void ResetCache()
        {
            _cached = default;
        }
    }
}
