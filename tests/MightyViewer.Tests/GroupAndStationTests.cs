/*
 * Checks groups and stations through their view models and services: name validation, renaming,
 * disabling and removing groups, the order given to a new group, and the add, edit and remove
 * station forms. Each change is read back from TestApp's stored lists, and model changes from the
 * DynamicData stream bound in BindGroupModels.
 */
using System.Collections.ObjectModel;
using DynamicData;
using MightyViewer.Data;
using MightyViewer.Models;
using MightyViewer.ViewModels;
using Prism.Regions;
using Xunit;

namespace MightyViewer.Tests;

public class GroupAndStationTests
{
    private readonly TestApp _app = new();

    /// <summary>
    /// Binds the DynamicData stream of group models into a read-only collection that follows the
    /// stream; a disabled group drops out of it, as the rename test asserts.
    /// </summary>
    private ReadOnlyObservableCollection<GroupModel> BindGroupModels()
    {
        _app.Groups.ObservableGroupModels.Bind(out var models).Subscribe();
        return models;
    }

    [Fact]
    public void GroupIsCreatedAndListed_BlankOrSameNameInOtherCaseIsRefused()
    {
        var groups = new GroupsViewModel(_app.Groups);
        // No name yet, and then a blank one, both keep the add command disabled.
        Assert.False(groups.AddGroupCommand.CanExecute(null));
        groups.NewGroupName = " ";
        Assert.False(groups.AddGroupCommand.CanExecute(null));
        groups.NewGroupName = "Office";
        Assert.True(groups.AddGroupCommand.CanExecute(null));

        groups.AddGroupCommand.Execute(null);
        // OFFICE differs from Office only in case, so the second add is refused with a status
        // message and nothing more is stored.
        groups.NewGroupName = "OFFICE";
        groups.AddGroupCommand.Execute(null);

        Assert.Equal("Office", Assert.Single(groups.Groups).Name);
        Assert.Equal("The group name must be unique!", groups.Status);
        Assert.Equal("Office", Assert.Single(_app.StoredGroups).Name);
    }

    [Fact]
    public void GroupIsRenamedDisabledAndRemoved()
    {
        var groups = new GroupsViewModel(_app.Groups) { NewGroupName = "Office" };
        var models = BindGroupModels();
        groups.AddGroupCommand.Execute(null);
        var item = Assert.Single(groups.Groups);

        // The rename goes through edit mode: the item is picked, the new name is set, then saved.
        groups.EditGroupCommand.Execute(item);
        groups.EditGroupName = "Lab";
        groups.SaveGroupCommand.Execute(null);
        Assert.Equal("Lab", Assert.Single(models).Name);
        Assert.Equal("Lab", Assert.Single(_app.StoredGroups).Name);

        // Disabling the item is written through to storage and removes it from the bound models at
        // once.
        item.Enabled = false;
        Assert.Empty(models);
        Assert.False(Assert.Single(_app.StoredGroups).Enabled);

        groups.RemoveGroupCommand.Execute(item);
        Assert.Empty(groups.Groups);
        Assert.Empty(_app.StoredGroups);
    }

    [Fact]
    public void NewGroupGoesAfterTheHighestOrder()
    {
        var models = BindGroupModels();
        _app.Groups.CreateGroup("A");
        _app.Groups.CreateGroup("B");
        // The first group gets order 0 and the next one 1.
        Assert.Equal(new[] { 0, 1 }, models.Select(m => m.Order));

        // With B moved to 5, C goes one past the highest order, 6, rather than after the count of
        // groups, which would give 2.
        models[1].Order = 5;
        _app.Groups.CreateGroup("C");

        Assert.Equal(6, models.Single(m => m.Name == "C").Order);
    }

    [Fact]
    public void StationIsAddedEditedAndRemovedThroughTheForms()
    {
        _app.Groups.CreateGroup("Office");
        var groupId = _app.StoredGroups[0].Id;
        var stations = new StationsViewModel(_app.Stations, _app.Groups);
        // The stations screen starts on the add form.
        var add = Assert.IsType<AddStationViewModel>(stations.Current);
        var focusRequests = 0;
        add.FocusRequested += () => focusRequests++;

        // With the form still empty, the command only sets a note and stores nothing.
        add.ProcessCommand.Execute(null);
        Assert.NotEmpty(add.Note);
        Assert.Empty(_app.StoredStations);

        add.Host = "localhost";
        add.Port = 1;
        add.DisplayName = "Front desk";
        add.GroupId = groupId;
        add.ProcessCommand.Execute(null);
        var stored = Assert.Single(_app.StoredStations);
        Assert.Equal(("Front desk", "localhost", 1, groupId), (stored.DisplayName, stored.Host, stored.Port, stored.GroupId));
        // A successful add raises one focus request and clears the form, so Host is empty again.
        Assert.Equal(1, focusRequests);
        Assert.Empty(add.Host);

        Assert.True(_app.Stations.TryGetStation(stored.Id, out var model));
        // These are the same parameters a tile's edit command sends; they switch Current to an
        // edit form filled from that station.
        stations.ProcessParameters(new NavigationParameters { { "SectionName", "EditStation" }, { "Station", model.Data } });
        var edit = Assert.IsType<EditStationViewModel>(stations.Current);
        Assert.Equal("Front desk", edit.DisplayName);
        edit.DisplayName = "Reception";
        edit.ProcessCommand.Execute(null);
        Assert.Equal("Reception", Assert.Single(_app.StoredStations).DisplayName);
        // Saving returns the screen to the add form.
        Assert.IsType<AddStationViewModel>(stations.Current);

        stations.ProcessParameters(new NavigationParameters { { "SectionName", "EditStation" }, { "Station", model.Data } });
        ((EditStationViewModel)stations.Current).RemoveCommand.Execute(null);
        Assert.Empty(_app.StoredStations);
        Assert.False(_app.Stations.TryGetStation(stored.Id, out _));
    }

    [Fact]
    public void ChangeOfAStationsModelIsStored()
    {
        _app.Stations.AddStation(new Station { Host = "localhost", Port = 1 });
        _app.Stations.TryGetStation(_app.StoredStations[0].Id, out var model);

        // Setting properties on the model writes them through to storage with no separate save
        // call.
        model.IsShown = false;
        model.Order = 3;

        Assert.Equal((false, 3), (_app.StoredStations[0].IsShown, _app.StoredStations[0].Order));
    }
}
