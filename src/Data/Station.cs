using Prism.Mvvm;

namespace MightyViewer.Data
{
    /// <summary>
    /// A remote station as it is stored; every property raises PropertyChanged so that a change
    /// made through a model or a view is written back by the stations service.
    /// </summary>
    public class Station : BindableBase
    {
        private int _id;
        private string _displayName;
        private string _host;
        private int _port = 5900;
        private string _password;
        private int? _groupId;
        private bool _enabled = true;
        private bool _isShown = true;
        private int _order;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public string DisplayName { get => _displayName; set => SetProperty(ref _displayName, value); }
        public string Host { get => _host; set => SetProperty(ref _host, value); }
        public int Port { get => _port; set => SetProperty(ref _port, value); }
        public string Password { get => _password; set => SetProperty(ref _password, value); }
        public int? GroupId { get => _groupId; set => SetProperty(ref _groupId, value); }
        public bool Enabled { get => _enabled; set => SetProperty(ref _enabled, value); }
        public bool IsShown { get => _isShown; set => SetProperty(ref _isShown, value); }
        public int Order { get => _order; set => SetProperty(ref _order, value); }

        /// <summary>
        /// The password is left out, so the line can go to the log.
        /// </summary>
        public string ToTrace()
        {
            return $"[{Id}] '{DisplayName}' {Host}:{Port} group:{GroupId} enabled:{Enabled} shown:{IsShown} order:{Order}";
        }
    }
}
