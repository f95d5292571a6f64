/*
 * A stored group of stations; every property raises a change notification, so bound views see
 * renames and enable changes.
 */
using Prism.Mvvm;

namespace MightyViewer.Data
{
    public class Group : BindableBase
    {
        private int _id;
        private string _name;
        private bool _enabled = true;

        public int Id { get => _id; set => SetProperty(ref _id, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public bool Enabled { get => _enabled; set => SetProperty(ref _enabled, value); }

        /// <summary>
        /// One-line description for log output, for example "[3] 'Lab' enabled:True".
        /// </summary>
        public string ToTrace()
        {
            return $"[{Id}] '{Name}' enabled:{Enabled}";
        }
    }
}
