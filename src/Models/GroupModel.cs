/*
 * Wraps a stored group for the screens. It forwards each change notification from the group under
 * the same property name and adds an Order that is not kept in the group.
 */
using System.ComponentModel;
using MightyViewer.Data;
using Prism.Mvvm;

namespace MightyViewer.Models
{
    /// <summary>
    /// An enabled group as the screens show it, with its place among the groups.
    /// </summary>
    public class GroupModel : BindableBase, IDisposable
    {
        private readonly Group _group;
        private int _order;

        public GroupModel(Group group)
        {
            _group = group;
            _group.PropertyChanged += OnGroupPropertyChanged;
        }

        public int Id => _group.Id;

        public string Name => _group.Name;

        public int Order
        {
            get => _order;
            set => SetProperty(ref _order, value);
        }

        /// <summary>
        /// Unhooks from the group's event; until then, the group's event holds a reference to this
        /// model and keeps forwarding changes to it.
        /// </summary>
        public void Dispose()
        {
            _group.PropertyChanged -= OnGroupPropertyChanged;
        }

        private void OnGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
    }
}
