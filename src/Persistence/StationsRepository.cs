/*
 * Stores stations in the "stations" collection, keyed by Id; the migration adds an index on the
 * GroupId field of this collection.
 */
using LiteDB;
using MightyViewer.Data;

namespace MightyViewer.Persistence
{
    public interface IStationsRepository
    {
        List<Station> GetAll();

        void Add(Station station);

        void Update(Station station);

        void Remove(int stationId);

        void RemoveAll();
    }

    public class StationsRepository : IStationsRepository
    {
        public const string CollectionName = "stations";
        private readonly ILiteCollection<Station> _stations;

        public StationsRepository(ILiteDatabase database)
        {
            _stations = database.GetCollection<Station>(CollectionName);
        }

        public List<Station> GetAll() => _stations.FindAll().ToList();

        /// <summary>
        /// LiteDB gives a station whose int Id is 0 a new auto-incremented Id on insert.
        /// </summary>
        public void Add(Station station) => _stations.Insert(station);

        public void Update(Station station) => _stations.Update(station);

        public void Remove(int stationId) => _stations.Delete(stationId);

        /// <summary>
        /// Clears the whole collection in one call.
        /// </summary>
        public void RemoveAll() => _stations.DeleteAll();
    }
}
