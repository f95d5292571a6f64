/*
 * Wraps a Group for a bindable list. Name, Id and Enabled read through to the group, and Enabled
 * writes back to it. Every group change is re-raised under the same property name. Dispose
 * detaches the handler.
 */
using System;
using System.ComponentModel;
using MightyViewer.Data;
using Prism.Mvvm;

namespace MightyViewer.ViewModels.StationsManagement;

public class ManagingGroupItem : BindableBase, IDisposable
{
    public Group Group { get; }

    public ManagingGroupItem(Group group)
    {
        Group = group;
        group.PropertyChanged += OnDataPropertyChanged;
    }

    public string Name => Group.Name;
    public int Id => Group.Id;

    public bool Enabled
    {
        get => Group.Enabled;
        set => Group.Enabled = value;
    }

    public void Dispose()
    {
        Group.PropertyChanged -= OnDataPropertyChanged;
    }

    private void OnDataPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        RaisePropertyChanged(args.PropertyName);
    }
}
