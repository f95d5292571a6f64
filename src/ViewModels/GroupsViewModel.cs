/*
 * Mirrors every group from the service into a read-only collection of item wrappers, which are
 * disposed when they leave, and drives the group commands through the service. Adding reports the
 * service's error in Status. Renaming takes two steps: EditGroupCommand copies the item and its
 * name into EditedGroup and EditGroupName, and SaveGroupCommand writes a new Group built from them
 * and then clears EditedGroup.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DynamicData;
using MightyViewer.Data;
using MightyViewer.Services;
using MightyViewer.ViewModels.StationsManagement;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace MightyViewer.ViewModels;

/// <summary>
/// The Groups tab: all groups (Enabled is written back by the group service), adding, renaming
/// and removing groups.
/// </summary>
public class GroupsViewModel : BindableBase, IStationsTabSection
{
    private readonly IGroupService _groupService;
    private readonly ReadOnlyObservableCollection<ManagingGroupItem> _groups;
    private string _newGroupName;
    private string _status;
    private ManagingGroupItem _editedGroup;
    private string _editGroupName;

    public GroupsViewModel(IGroupService groupService)
    {
        _groupService = groupService;
        // Bind fills _groups and keeps it in step with the service stream for as long as the
        // subscription runs.
        groupService.ObservableGroups
            .Transform(gr => new ManagingGroupItem(gr))
            .DisposeMany()
            .Bind(out _groups)
            .Subscribe();
        // ObservesProperty re-queries CanExecute whenever NewGroupName changes, so the button
        // stays disabled for an empty or all-space name.
        AddGroupCommand = new DelegateCommand(AddGroup, () => !string.IsNullOrWhiteSpace(NewGroupName))
            .ObservesProperty(() => NewGroupName);
        EditGroupCommand = new DelegateCommand<ManagingGroupItem>(EditGroup);
        SaveGroupCommand = new DelegateCommand(SaveGroup);
        // No confirmation step: the item's Id goes straight to the service.
        RemoveGroupCommand = new DelegateCommand<ManagingGroupItem>(item => _groupService.RemoveGroup(item.Id));
    }

    public string Title => "Groups";
    public ReadOnlyObservableCollection<ManagingGroupItem> Groups => _groups;
    public ICommand AddGroupCommand { get; }
    public ICommand EditGroupCommand { get; }
    public ICommand SaveGroupCommand { get; }
    public ICommand RemoveGroupCommand { get; }

    public string NewGroupName
    {
        get => _newGroupName;
        set => SetProperty(ref _newGroupName, value);
    }

    public string Status
    {
        get => _status;
        set => SetProperty(ref _status, value);
    }

    /// <summary>
    /// The group being renamed; null when none.
    /// </summary>
    public ManagingGroupItem EditedGroup
    {
        get => _editedGroup;
        set => SetProperty(ref _editedGroup, value);
    }

    public string EditGroupName
    {
        get => _editGroupName;
        set => SetProperty(ref _editGroupName, value);
    }

    /// <summary>
    /// Always false, so this section never takes a SectionName.
    /// </summary>
    public bool ProcessParameters(NavigationParameters parameters) => false;

    private void AddGroup()
    {
        var (success, error) = _groupService.CreateGroup(NewGroupName);
        // A failed create keeps the typed name so it can be corrected; success clears both the
        // name and the status.
        Status = success ? string.Empty : error;
        if (success) NewGroupName = string.Empty;
    }

    private void EditGroup(ManagingGroupItem item)
    {
        EditedGroup = item;
        EditGroupName = item.Name;
    }

    private void SaveGroup()
    {
        // Needs EditedGroup to have been set by EditGroupCommand. Enabled is taken from the item,
        // so renaming keeps the group's enabled state.
        _groupService.UpdateGroup(EditedGroup.Id, new Group { Id = EditedGroup.Id, Name = EditGroupName, Enabled = EditedGroup.Enabled });
        EditedGroup = null;
    }
}
