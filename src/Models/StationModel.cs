/*
 * Pairs a stored station with its own viewer connection. Station properties are exposed through
 * the model, so setting one writes to the station, and the model then raises the station's change
 * notification again under the same name. A viewer state change raises notifications for the
 * connection state, error and auth error together. Dispose unhooks both events and disconnects.
 */
using System.ComponentModel;
using GlavSoft.RemoteCoreSDK.Viewer;
using GlavSoft.RemoteCoreSDK.Viewer.Data;
using MightyViewer.Data;
using Prism.Mvvm;

namespace MightyViewer.Models
{
    /// <summary>
    /// A station with its live connection: an enabled station is connected on creation and
    /// disconnected on Dispose.
    /// </summary>
    public class StationModel : BindableBase, IDisposable
    {
        private readonly ViewerCore _viewer = new();
        private bool _isSelected;

        public StationModel(Station station)
        {
            Data = station;
            Data.PropertyChanged += OnDataPropertyChanged;
            _viewer.StateChanged += OnViewerStateChanged;
            // A disabled station gets a viewer that is not connected here. Enabling the station
            // later only raises a notification and does not connect this model.
            if (station.Enabled)
            {
                _viewer.Connect(station.Host, station.Port, station.Password);
            }
        }

        /// <summary>
        /// This is the same Station instance the caller passed in, so changes made through the
        /// model reach anyone else holding it.
        /// </summary>
        public Station Data { get; }

        public int Id => Data.Id;

        public string DisplayName
        {
            get => Data.DisplayName;
            set => Data.DisplayName = value;
        }

        public int? GroupId
        {
            get => Data.GroupId;
            set => Data.GroupId = value;
        }

        public bool IsShown
        {
            get => Data.IsShown;
            set => Data.IsShown = value;
        }

        public int Order
        {
            get => Data.Order;
            set => Data.Order = value;
        }

        /// <summary>
        /// Screen state only; it is not stored.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public IViewerCore Viewer => _viewer;

        public ViewerState ConnectionState => _viewer.State;

        public string Error => _viewer.Error;

        public AuthErrorType AuthError => _viewer.AuthError;

        public void Dispose()
        {
            Data.PropertyChanged -= OnDataPropertyChanged;
            _viewer.StateChanged -= OnViewerStateChanged;
            _viewer.Disconnect();
        }

        private void OnDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// All three notifications are raised on every state change, whichever value actually
        /// changed.
        /// </summary>
        private void OnViewerStateChanged()
        {
            RaisePropertyChanged(nameof(ConnectionState));
            RaisePropertyChanged(nameof(Error));
            RaisePropertyChanged(nameof(AuthError));
        }
    }
}
