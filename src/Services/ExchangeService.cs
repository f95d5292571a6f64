/*
 * Exports the loaded stations as indented JSON, imports stations from such JSON or from a VNC
 * connection file, and removes all stations. All changes go through the stations and group
 * services. Observable caches of the station models and groups let groups be matched by name.
 * Export turns each GroupId into the group's name, and import turns names back into Ids, creating
 * any group that is missing.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using DynamicData;
using DynamicData.Kernel;
using MightyViewer.Data;
using MightyViewer.Models;

namespace MightyViewer.Services
{
    public interface IExchangeService
    {
        string Export(bool includePasswords);

        void Import(string json);

        void ImportVNC(string path);

        void RemoveAll();
    }

    /// <summary>
    /// Moves the station list to and from files: JSON with each station's group by name, and VNC
    /// connection files.
    /// </summary>
    public class ExchangeService : IExchangeService
    {
        /// <summary>
        /// Null values are left out of the output, so an export without passwords has no Password
        /// field and a station without a group has no Group field.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new()
        {
            WriteIndented = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        private readonly IStationsService _stationsService;
        private readonly IGroupService _groupService;
        private readonly IObservableCache<StationModel, int> _stations;
        private readonly IObservableCache<Group, int> _groups;

        public ExchangeService(IStationsService stationsService, IGroupService groupService)
        {
            _stationsService = stationsService;
            _groupService = groupService;
            _stations = stationsService.ObservableStationModels.AsObservableCache();
            _groups = groupService.ObservableGroups.AsObservableCache();
        }

        public string Export(bool includePasswords)
        {
            // Stations are ordered by Id, so repeated exports of the same data come out in the
            // same order. A GroupId whose group is not in the cache is exported with no group.
            var stations = _stations.Items.OrderBy(model => model.Id).Select(model => model.Data).Select(station =>
                new ExchangeStation(station.DisplayName, station.Host, station.Port,
                    includePasswords ? station.Password : null,
                    station.GroupId is { } groupId ? _groups.Lookup(groupId).ValueOrDefault()?.Name : null,
                    station.Enabled, station.IsShown, station.Order));
            return JsonSerializer.Serialize(stations, JsonOptions);
        }

        /// <summary>
        /// A group named in the file that does not exist yet is made.
        /// </summary>
        public void Import(string json)
        {
            // Each item is added as soon as it is read, so an exception part-way through leaves
            // the earlier items added.
            foreach (var item in JsonSerializer.Deserialize<List<ExchangeStation>>(json))
            {
                _stationsService.AddStation(new Station
                {
                    DisplayName = item.DisplayName,
                    Host = item.Host,
                    Port = item.Port,
                    Password = item.Password,
                    GroupId = GetOrCreateGroupId(item.Group),
                    Enabled = item.Enabled,
                    IsShown = item.IsShown,
                    Order = item.Order
                });
            }
        }

        /// <summary>
        /// Reads host and port of the [connection] section; the scrambled password is not read.
        /// </summary>
        public void ImportVNC(string path)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var section = string.Empty;
            foreach (var line in File.ReadLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith('['))
                {
                    // The text between the brackets becomes the current section for the lines that
                    // follow.
                    section = line.Trim('[', ']');
                }
                else if (section.Equals("connection", StringComparison.OrdinalIgnoreCase) && line.Split('=', 2) is [var key, var value])
                {
                    // Only lines in the connection section that contain '=' reach this point. The
                    // first '=' splits key from value, so a value may itself contain '='. Keys
                    // ignore case, and a later duplicate key overwrites an earlier one.
                    values[key.Trim()] = value.Trim();
                }
            }

            if (!values.TryGetValue("host", out var host) || string.IsNullOrWhiteSpace(host))
            {
                throw new InvalidDataException($"No host in the [connection] section of {Path.GetFileName(path)}");
            }

            // The station is named after the file, so office.vnc gives office. A missing or
            // non-numeric port falls back to 5900.
            _stationsService.AddStation(new Station
            {
                DisplayName = Path.GetFileNameWithoutExtension(path),
                Host = host,
                Port = values.TryGetValue("port", out var port) && int.TryParse(port, out var number) ? number : 5900
            });
        }

        public void RemoveAll()
        {
            _stationsService.RemoveAll();
        }

        private int? GetOrCreateGroupId(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return null;
            // Names are matched ignoring case, so Lab in the file reuses an existing group named
            // lab.
            var group = _groups.Items.FirstOrDefault(gr => gr.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            if (group == null)
            {
                var (success, error) = _groupService.CreateGroup(name);
                if (!success) throw new InvalidOperationException(error);
                // The new group is looked up by its exact name in the cache, which must already
                // hold it by now; First throws if it does not.
                group = _groups.Items.First(gr => gr.Name == name);
            }

            return group.Id;
        }

        private record ExchangeStation(string DisplayName, string Host, int Port, string Password, string Group,
            bool Enabled = true, bool IsShown = true, int Order = 0);
    }
}
