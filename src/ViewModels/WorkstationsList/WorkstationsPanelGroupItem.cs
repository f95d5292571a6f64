/*
 * Wraps a GroupModel as a row in the workstations panel, re-raising the model's property-change
 * notifications under the same names. An item with a negative Id stands for "no group": it has no
 * model, shows a placeholder name and gets Order int.MaxValue. Setting IsShown also updates
 * AreStationsShown, while SetGroupVisualShownState changes only the group's own shown flag.
 */
using System;
using MightyViewer.Models;
using Prism.Mvvm;

namespace MightyViewer.ViewModels.WorkstationsList
{
    public class WorkstationsPanelGroupItem : BindableBase,
        IComparable
    {
        private readonly GroupModel _group;
        private bool _isExpanded = true;
        private bool _isShown = true;
        private bool _areStationsShown = true;
        /// <summary>
        /// True only while UpdateStationsShownState is raising AreStationsShown, so
        /// SetGroupVisualShownState calls made from that notification are ignored.
        /// </summary>
        private bool _areStationsShownStatesProcessing;

        public static WorkstationsPanelGroupItem CreateZero()
        {
            // The Id of -1 makes NoGroup true and leaves _group null.
            return new WorkstationsPanelGroupItem(-1);
        }

        public WorkstationsPanelGroupItem(GroupModel group)
            : this(group.Id)
        {
            _group = group;
            // Each property name the model raises is raised again on this item, so bindings to
            // Name or Order refresh when the model uses those names.
            group.PropertyChanged += (_, args) => RaisePropertyChanged(args.PropertyName);
        }

        private WorkstationsPanelGroupItem(int id)
        {
            Id = id;
            NoGroup = id < 0;
        }

        public int Id { get; }

        public string Name
        {
            get { return _group?.Name ?? "<no group>"; }
        }

        public bool NoGroup { get; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public int Order => _group?.Order ?? int.MaxValue;

        public bool IsShown
        {
            get => _isShown;
            set
            {
                if (SetProperty(ref _isShown, value))
                {
                    UpdateStationsShownState(value);
                }
            }
        }

        public bool AreStationsShown => _areStationsShown;

        /// <summary>
        /// Sets IsShown without going through its setter, so AreStationsShown keeps its value.
        /// </summary>
        public void SetGroupVisualShownState(bool isShown)
        {
            if (_areStationsShownStatesProcessing)
            {
                return;
            }

            SetProperty(ref _isShown, isShown, nameof(IsShown));
        }

        /// <summary>
        /// Equality and the hash use only Id, so any two no-group items are equal.
        /// </summary>
        protected bool Equals(WorkstationsPanelGroupItem other)
        {
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((WorkstationsPanelGroupItem)obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Two non-negative Ids give other minus this, e.g. 5 against 3 gives 2, so higher Ids sort
        /// first; a no-group item compares above any grouped item.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (Id < 0)
            {
                return obj is WorkstationsPanelGroupItem { Id: < 0 } ? 0 : int.MaxValue;
            }

            if (obj is WorkstationsPanelGroupItem item && item.Id >= 0)
            {
                return item.Id - Id;
            }

            return int.MinValue;
        }

        private void UpdateStationsShownState(bool isShown)
        {
            try
            {
                _areStationsShownStatesProcessing = true;

                _areStationsShown = isShown;
                RaisePropertyChanged(nameof(AreStationsShown));
            }
            finally
            {
                _areStationsShownStatesProcessing = false;
            }
        }
    }
}
